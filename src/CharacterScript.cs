/*
 * Drives the player as an auto-runner. Update keeps horizontal speed at base speed or higher,
 * checks for ground while falling, and reads touches. Releasing a tap makes the character jump. A
 * swipe makes it dash or brake, and each of these costs one coin from CoinsIndicatorScript. Awake
 * publishes Instance before other scripts' Start reads it. OnAnimEnded is the only place that sets
 * _isFalling. Until it runs, ground checks stay off and the character cannot return to Run.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class CharacterScript : MonoBehaviour
{
	private enum State
	{
		Normal,
		Dash,
		Break
	}

	/// <summary>
	/// A tap from the ground counts as the first jump. Run clears the count only after the
	/// character is grounded again.
	/// </summary>
	private const int MaxJumpsCount = 2;

	private const int CharacterBaseSpeed = 6;

	/// <summary>
	/// Used as the upward velocity that a jump sets, not as a distance.
	/// </summary>
	private const float CharacterJumpHeight = 4f;

	private const float TouchDelay = 0.1f;

	public static CharacterScript Instance;

	private bool _isFalling;

	public Transform GroundCheck;

	public LayerMask WhatIsGround;

	private Animator _anim;

	private Rigidbody2D _rig;

	private int _jumpsCount;

	private Transform _coinsIndicatorTrns;

	private float _groundRadius = 0.2f;

	private bool _isGrounded = true;

	private float _touchDelayTimer;

	private bool _isDelay;

	private State _charState;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		_anim = GetComponent<Animator>();
		_rig = rigidbody2D;
		_coinsIndicatorTrns = CoinsIndicatorScript.Instance.transform;
	}

	private void Update()
	{
		// Every frame this pushes speed back up to 6 unless the character is braking. Faster
		// motion, such as a 12-unit forward dash, is left alone.
		if (_rig.velocity.x < CharacterBaseSpeed && _charState != State.Break)
		{
			SetVelocity(CharacterBaseSpeed);
		}
		// _isGrounded stays false after a jump or dash until OnAnimEnded sets _isFalling and the
		// overlap circle finds ground.
		if (_isFalling)
		{
			_isGrounded = Physics2D.OverlapCircle(GroundCheck.position, _groundRadius, WhatIsGround);
		}
		TouchControl();
		if (_isDelay)
		{
			_touchDelayTimer -= Time.deltaTime;
			if (_touchDelayTimer <= 0f)
			{
				_isDelay = false;
			}
		}
	}

	private void TouchControl()
	{
		// Running only happens with no finger on the screen. Running also clears the jump count
		// and restores gravity.
		if (Input.touchCount == 0 && _isGrounded)
		{
			Run();
		}
		foreach (Touch touch in Input.touches)
		{
			// A released touch jumps only in the Normal state, and then swipe handling is skipped
			// for that touch.
			if (touch.phase == TouchPhase.Ended && _charState == State.Normal)
			{
				Jump();
				continue;
			}
			switch (touch.phase)
			{
			case TouchPhase.Began:
				break;
			case TouchPhase.Moved:
			{
				// A swipe needs a move above 5 per frame. After one swipe fires, others are
				// ignored for TouchDelay (0.1 s).
				if (touch.deltaPosition.magnitude <= 5f || _isDelay)
				{
					break;
				}
				_isDelay = true;
				_touchDelayTimer = TouchDelay;
				Vector2 normalized = touch.deltaPosition.normalized;
				// The x checks run first. A move of (6, 8) normalizes to (0.6, 0.8) and gives a
				// forward dash, not an up dash.
				if (normalized.x > 0.5f)
				{
					ForwardDash();
				}
				else
				{
					if (normalized.x < -0.5f)
					{
						Break();
						break;
					}
					if (normalized.y > 0.5f)
					{
						UpDash();
						break;
					}
					if (normalized.y < -0.5f)
					{
						DownDash();
					}
				}
				break;
			}
			}
		}
	}

	private void Jump()
	{
		if (_jumpsCount >= MaxJumpsCount)
		{
			return;
		}
		GameManagerScript.Instance.JumpSnd.play();
		_charState = State.Normal;
		_jumpsCount++;
		_isGrounded = false;
		PlayAnim("Jump");
		SetVelocity(_rig.velocity.x, CharacterJumpHeight);
	}

	private void ForwardDash()
	{
		if (CoinsIndicatorScript.Instance.AvailableCoinsCount > 0)
		{
			GameManagerScript.Instance.DashSnd.play();
			CoinsIndicatorScript.Instance.SubstractCoin();
			_charState = State.Dash;
			_isGrounded = false;
			PlayAnim("ForwardDash");
			_rig.gravityScale = 0f;
			SetVelocity(12f, 0f);
		}
	}

	private void Break()
	{
		if (_isGrounded && CoinsIndicatorScript.Instance.AvailableCoinsCount > 0)
		{
			GameManagerScript.Instance.DashSnd.play();
			CoinsIndicatorScript.Instance.SubstractCoin();
			// The Break state stops Update from restoring base speed while x is held at 0.
			_charState = State.Break;
			_isGrounded = false;
			PlayAnim("Break");
			SetVelocity(0f, _rig.velocity.y);
		}
	}

	private void DownDash()
	{
		if (CoinsIndicatorScript.Instance.AvailableCoinsCount > 0)
		{
			GameManagerScript.Instance.DashSnd.play();
			CoinsIndicatorScript.Instance.SubstractCoin();
			_charState = State.Dash;
			_isGrounded = false;
			PlayAnim("DownDash");
			SetVelocity(CharacterBaseSpeed, -6f);
		}
	}

	private void UpDash()
	{
		if (CoinsIndicatorScript.Instance.AvailableCoinsCount > 0)
		{
			GameManagerScript.Instance.DashSnd.play();
			CoinsIndicatorScript.Instance.SubstractCoin();
			_charState = State.Dash;
			_isGrounded = false;
			PlayAnim("UpDash");
			_rig.gravityScale = 0f;
			SetVelocity(CharacterBaseSpeed, 6f);
		}
	}

	private void Run()
	{
		_charState = State.Normal;
		_jumpsCount = 0;
		_anim.SetBool("Run", true);
		_isFalling = false;
		SetVelocity(CharacterBaseSpeed);
		_rig.gravityScale = 1f;
	}

	private void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.gameObject.tag == "Coin")
		{
			CollectCoin(coll.gameObject);
		}
		else if (coll.gameObject.tag == "Death")
		{
			GameManagerScript.Instance.OnCharacterDie();
		}
		else if (coll.gameObject.tag == "InteractiveBlock" && _charState == State.Dash)
		{
			DestroyBlock(coll.gameObject);
		}
		else if (coll.gameObject.tag == "InteractiveBlock" && _charState != State.Dash)
		{
			// A block touched while not dashing becomes solid. The collision handlers below can
			// still destroy it during a dash.
			coll.isTrigger = false;
		}
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "InteractiveBlock" && _charState == State.Dash)
		{
			DestroyBlock(coll.gameObject);
		}
		else if (coll.gameObject.tag == "Death")
		{
			GameManagerScript.Instance.DeathSnd.play();
			GameManagerScript.Instance.OnCharacterDie();
		}
	}

	private void OnCollisionStay2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "InteractiveBlock" && _charState == State.Dash)
		{
			DestroyBlock(coll.gameObject);
		}
	}

	public void ResetAfterDeath(Vector3 position)
	{
		PlayAnim("Fall");
		// OnAnimEnded is called directly to restore the Normal state, gravity and speed before the
		// character is moved.
		OnAnimEnded();
		base.transform.position = position;
	}

	private void PlayAnim(string animName)
	{
		_anim.SetTrigger(animName);
		_anim.SetBool("Run", false);
	}

	public void OnAnimEnded()
	{
		_charState = State.Normal;
		_isFalling = true;
		_rig.gravityScale = 1f;
		SetVelocity(CharacterBaseSpeed, 0f);
	}

	public float GetCharacterSpeed()
	{
		return CharacterBaseSpeed;
	}

	private void DestroyBlock(GameObject block)
	{
		block.GetComponentInParent<InteractiveBlocksContainerScript>().DestroyBlock(block);
	}

	private void CollectCoin(GameObject coin)
	{
		GameManagerScript.Instance.CoinsSnd.play();
		// The collider is turned off at once so the coin cannot trigger again while it tweens.
		coin.collider2D.enabled = false;
		TweenCallback action = delegate
		{
			UnityEngine.Object.Destroy(coin);
		};
		Vector3 position = _coinsIndicatorTrns.position;
		// The target x leads by the camera's x velocity times 0.5, which matches the 0.5 s move
		// tween.
		position.x += Camera.main.rigidbody2D.velocity.x * 0.5f;
		coin.transform.DOMove(position, 0.5f).SetEase(Ease.InQuad);
		coin.transform.DOScale(Vector3.zero, 0.7f).OnComplete(action);
		CoinsIndicatorScript.Instance.AddCoin();
		GameManagerScript.Instance.AddCoin();
	}

	/// <summary>
	/// Any y of 665 or more leaves the vertical velocity unchanged, so SetVelocity(6) changes only
	/// x.
	/// </summary>
	private void SetVelocity(float x, float y = 666f)
	{
		Vector2 velocity = _rig.velocity;
		velocity.x = x;
		if (y < 665f)
		{
			velocity.y = y;
		}
		_rig.velocity = velocity;
	}
}
