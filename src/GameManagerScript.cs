/*
 * Central singleton for the game. Each frame it steers the camera's rigidbody after the character
 * and broadcasts the camera's x movement through CamMovedEvent. It builds the level from random
 * part prefabs and tracks coins, lives and checkpoints. Deaths respawn the character at the last
 * checkpoint until lives run out. Start reads CharacterScript.Instance, which relies on the
 * character's Awake having already run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManagerScript : MonoBehaviour
{
	public delegate void MethodContainer(float camDeltaX);

	public delegate void MethodContainerVoidParams();

	private const float CharacterDistance = 0.2f;

	public static GameManagerScript Instance;

	private float _globalScale;

	private float _camSpeed;

	private float _camWidth;

	private Rigidbody2D _camRig;

	private Transform _camTrns;

	private Transform _charTrns;

	private float _lastFramePos;

	private float _deltaCamSpeed;

	private int _totalCoinsCount;

	public Text CoinsText;

	private int _livesCount;

	public Text LivesText;

	private bool _isDead;

	private int _checkpointsCount;

	private GameObject _lastCheckpoint;

	private DateTime _startTime;

	public UnityEngine.Object[] LevelPartPrefabs;

	private int _levelLenght;

	public GameoverPanelScript GameoverPanel;

	public MSound CoinsSnd;

	public MSound DashSnd;

	public MSound DeathSnd;

	public MSound JumpSnd;

	public MSound CheckSnd;

	public MSound BlockSnd;

	private List<LevelPartScript> _levelParts = new List<LevelPartScript>();

	public float GlobalScale
	{
		get
		{
			return _globalScale;
		}
	}

	private bool isLastLevel
	{
		get
		{
			return LevelsInfo.GetCurrentLevel() == LevelsInfo.LevelsCount;
		}
	}

	public event MethodContainer CamMovedEvent;

	public event MethodContainerVoidParams CharDeathEvent;

	private void Awake()
	{
		Instance = this;
		_camRig = Camera.main.rigidbody2D;
		_camTrns = Camera.main.transform;
		_camWidth = Camera.main.orthographicSize * 2f * Camera.main.aspect;
	}

	private void Start()
	{
		_charTrns = CharacterScript.Instance.transform;
		_camSpeed = CharacterScript.Instance.GetCharacterSpeed();
		_deltaCamSpeed = _camSpeed * 0.3f;
		// This is world units per pixel of a 720-tall reference. An orthographic size of 5 gives
		// 10/720.
		_globalScale = Camera.main.orthographicSize * 2f / 720f;
		CoinsText.text = "x " + _totalCoinsCount;
		_livesCount = 3;
		LivesText.text = "x " + _livesCount;
		_startTime = DateTime.Now;
		// Level 2 gets 3 parts, and reaching 3 checkpoints wins it.
		_levelLenght = LevelsInfo.GetCurrentLevel() + 1;
		GenerateLevel();
	}

	private void Update()
	{
		MoveCam();
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			Application.CaptureScreenshot(Application.persistentDataPath + "/screen" + UnityEngine.Random.Range(0f, 999999f) + ".png");
			Debug.Log("Screen");
		}
	}

	private void GenerateLevel()
	{
		AddLevelPart(MApplication.instance.profile.IsInfinite ? 3 : _levelLenght);
	}

	private void AddLevelPart(int count = 1)
	{
		for (int i = 0; i < count; i++)
		{
			int prefabIndex = UnityEngine.Random.Range(0, LevelPartPrefabs.Length);
			GameObject levelPartObject = UnityEngine.Object.Instantiate(LevelPartPrefabs[prefabIndex]) as GameObject;
			LevelPartScript levelPart = levelPartObject.GetComponent<LevelPartScript>();
			_levelParts.Add(levelPart);
			Vector3 position = new Vector3(0f, 0.69f, 1f);
			// The first part's left edge sits at x = -camWidth/2. Each later part abuts the
			// previous one: with a previous centre at 0 and widths 20 and 30, the new centre is
			// 25.
			position.x = _levelParts.Count != 1 ? _levelParts[_levelParts.Count - 2].transform.position.x + _levelParts[_levelParts.Count - 2].Width / 2f + levelPart.Width / 2f : -_camWidth / 2f + levelPart.Width / 2f;
			levelPartObject.transform.position = position;
		}
	}

	public void OnCharacterDie()
	{
		// Once the game is lost, a later death costs no life and brings no respawn.
		if (_isDead)
		{
			return;
		}
		_livesCount--;
		LivesText.text = "x " + _livesCount;
		if (_livesCount <= 0 && !_isDead)
		{
			_isDead = true;
			EndGame(false);
		}
		else
		{
			Vector3 position = _charTrns.position;
			// With no checkpoint, the character respawns at the origin. Otherwise it respawns 2
			// units above the checkpoint. A death also refills the coins and snaps the camera 0.2
			// ahead of the character.
			if (_lastCheckpoint)
			{
				position.x = _lastCheckpoint.transform.position.x;
				position.y = _lastCheckpoint.transform.position.y + 2f;
			}
			else
			{
				position.x = 0f;
				position.y = 0f;
			}
			CharacterScript.Instance.ResetAfterDeath(position);
			CoinsIndicatorScript.Instance.AddCoin(5);
			Vector3 camPosition = _camTrns.position;
			camPosition.x = _charTrns.position.x + 0.2f;
			_camTrns.position = camPosition;
			CharDeathEvent();
		}
	}

	private void EndGame(bool win)
	{
		TimeSpan timeSpan = DateTime.Now - _startTime;
		// Seconds are zero-padded, so 2 minutes 5 seconds becomes "2:05". Hours are not shown.
		string playTime = timeSpan.Minutes + ":" + ((timeSpan.Seconds >= 10) ? string.Empty : "0") + timeSpan.Seconds;
		GameoverPanel.InitGameoverPanel(_checkpointsCount, playTime, _totalCoinsCount, 3 - _livesCount, win);
		GameMenu.Instance.state = GameMenu.State.Complete;
		GameMenu.Instance.gamePanel.SetActive(false);
		GameMenu.Instance.pausePanel.SetActive(false);
		GameoverPanel.gameObject.SetActive(true);
		GameoverPanel.GetComponent<Animator>().SetTrigger(win ? "Win" : "Lose");
		Time.timeScale = 0f;
		if (AdsManager.Instance != null)
		{
			AdsManager.Instance.ShowInterstitial();
		}
		if (win && !MApplication.instance.profile.IsInfinite && !isLastLevel)
		{
			// The next level is unlocked only on a win in finite mode that is not the last level.
			LevelsInfo.SetStatus(LevelsInfo.GetCurrentLevel() + 1, true);
		}
	}

	public void AddCoin()
	{
		_totalCoinsCount++;
		CoinsText.text = "x " + _totalCoinsCount;
	}

	public void AddCheckpoint(GameObject checkpoint)
	{
		_checkpointsCount++;
		_lastCheckpoint = checkpoint;
		if (_checkpointsCount >= _levelLenght && !MApplication.instance.profile.IsInfinite)
		{
			EndGame(true);
		}
		if (!MApplication.instance.profile.IsInfinite)
		{
			return;
		}
		// Infinite mode keeps a sliding window of parts. From [A, B, C], reaching a checkpoint in
		// B adds D and destroys A.
		LevelPartScript levelPart = checkpoint.GetComponentInParent<LevelPartScript>();
		int partIndex = _levelParts.IndexOf(levelPart);
		if (partIndex >= _levelParts.Count - 2)
		{
			AddLevelPart();
		}
		if (partIndex >= 1)
		{
			UnityEngine.Object.Destroy(_levelParts[0].gameObject);
			_levelParts.RemoveAt(0);
		}
	}

	private void MoveCam()
	{
		// The delta is measured from the last frame's position, starting from 0 on the first
		// frame.
		float camDeltaX = _camTrns.position.x - _lastFramePos;
		_lastFramePos = _camTrns.position.x;
		Vector2 velocity = _camRig.velocity;
		// The character's target x is 20% of a camera width left of the camera centre, with a 0.1
		// dead zone. At speed 6 the camera moves at 7.8 when the character is ahead and 4.2 when
		// it is behind.
		float charTargetX = _camTrns.position.x - _camWidth * CharacterDistance;
		if (_charTrns.position.x > charTargetX + 0.1f)
		{
			velocity.x = _camSpeed + _deltaCamSpeed;
		}
		else if (_charTrns.position.x < charTargetX - 0.1f)
		{
			velocity.x = _camSpeed - _deltaCamSpeed;
		}
		else
		{
			velocity.x = _camSpeed;
		}
		_camRig.velocity = velocity;
		OnCamMoved(camDeltaX);
		// A death is triggered once the character is more than 1 unit behind the camera's left
		// edge.
		if (_camTrns.position.x > _charTrns.position.x + _camWidth / 2f + 1f)
		{
			OnCharacterDie();
		}
	}

	public void OnCamMoved(float camDeltaX)
	{
		CamMovedEvent(camDeltaX);
	}
}
