/*
 * Stores a level part's width as a public field.
 */
using UnityEngine;

public class LevelPartScript : MonoBehaviour
{
	public float Width;
}
