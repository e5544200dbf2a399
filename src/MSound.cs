/*
 * Plays the AudioSource on the same object, which must have one.
 */
using UnityEngine;

public class MSound : MonoBehaviour
{
	public void play()
	{
		GetComponent<AudioSource>().Play();
	}
}
