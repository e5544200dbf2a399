/*
 * Holds the play state and both panels; each Awake overwrites Instance.
 */
using UnityEngine;

public class GameMenu : MonoBehaviour
{
	public enum State
	{
		Play,
		Complete
	}

	public static GameMenu Instance;

	public State state;

	public GameObject gamePanel;

	public GameObject pausePanel;

	private void Awake()
	{
		Instance = this;
	}
}
