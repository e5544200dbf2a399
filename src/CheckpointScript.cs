/*
 * On the first trigger entry by a Player-tagged collider, this plays a sound, switches to On,
 * fires the Activate animation and registers the checkpoint with the game manager. Later entries
 * are ignored.
 */
using UnityEngine;

public class CheckpointScript : MonoBehaviour
{
	private enum State
	{
		Off,
		On
	}

	private Animator _anim;

	private State _curState;

	private void Start()
	{
		_anim = GetComponent<Animator>();
		_curState = State.Off;
	}

	private void OnTriggerEnter2D(Collider2D c)
	{
		if (_curState != State.Off || c.tag != "Player")
		{
			return;
		}
		GameManagerScript.Instance.CheckSnd.play();
		_curState = State.On;
		_anim.SetTrigger("Activate");
		GameManagerScript.Instance.AddCheckpoint(base.gameObject);
	}
}
