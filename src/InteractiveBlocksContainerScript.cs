/*
 * Plays the block sound, then queues the block for destruction.
 */
using UnityEngine;

public class InteractiveBlocksContainerScript : MonoBehaviour
{
	public void DestroyBlock(GameObject block)
	{
		GameManagerScript.Instance.BlockSnd.play();
		Object.Destroy(block);
	}
}
