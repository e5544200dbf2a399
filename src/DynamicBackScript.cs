/*
 * Runs one tile of a two-tile background loop. The tile is scaled to two camera widths and one
 * camera height. On each CamMovedEvent it shifts opposite to the camera delta, scaled by Speed.
 * Once the camera's left edge passes the tile's right edge, the tile jumps to just after
 * LinkedBack's right edge. The 0.01 overlap there hides the seam.
 */
using UnityEngine;

public class DynamicBackScript : MonoBehaviour
{
	public DynamicBackScript LinkedBack;

	public bool IsInited;

	public float Speed;

	protected Camera _mainCam;

	protected float _camHeight;

	protected float _camWidth;

	protected Transform _trns;

	protected Transform _camTrns;

	protected virtual void Awake()
	{
		_mainCam = Camera.main;
		_camHeight = 2f * _mainCam.orthographicSize;
		_camWidth = _camHeight * _mainCam.aspect;
		_trns = base.transform;
		_camTrns = _mainCam.transform;
	}

	protected virtual void Start()
	{
		GameManagerScript.Instance.CamMovedEvent += MoveBack;
		GameManagerScript.Instance.CharDeathEvent += ResetAfterCharDeath;
		InitBack();
	}

	protected virtual void InitBack()
	{
		// IsInited is set before the partner is checked. So whichever tile's Start runs first sits
		// at the camera, and the other is placed after it.
		IsInited = true;
		float scaleX = _camWidth * 2f / renderer.bounds.size.x;
		float scaleY = _camHeight / renderer.bounds.size.y;
		base.transform.localScale = new Vector3(scaleX, scaleY, 1f);
		float x;
		if (LinkedBack.IsInited)
		{
			x = LinkedBack.renderer.bounds.max.x + renderer.bounds.size.x / 2f;
		}
		else
		{
			x = _mainCam.transform.position.x;
		}
		base.transform.localPosition = new Vector3(x, 0f, _mainCam.transform.position.z + 1f);
	}

	protected virtual void ResetAfterCharDeath()
	{
		IsInited = false;
		float x;
		// On a death, the first tile of the pair to run goes to the camera. The second is placed
		// after it and marks both as initialized again.
		if (!LinkedBack.IsInited)
		{
			x = LinkedBack.renderer.bounds.max.x + renderer.bounds.size.x / 2f;
			LinkedBack.IsInited = true;
			IsInited = true;
		}
		else
		{
			x = _mainCam.transform.position.x;
		}
		base.transform.localPosition = new Vector3(x, 0f, _mainCam.transform.position.z + 1f);
	}

	protected virtual void LateUpdate()
	{
		float x = _camTrns.position.x;
		// With the tile two camera widths wide and centred on its x, its right edge is x plus one
		// camera width.
		if (x - _camWidth / 2f >= _trns.position.x + _camWidth)
		{
			Reset();
		}
	}

	protected virtual void Reset()
	{
		float x = LinkedBack.renderer.bounds.max.x + renderer.bounds.size.x / 2f - 0.01f;
		base.transform.localPosition = new Vector3(x, 0f, _mainCam.transform.position.z + 1f);
	}

	protected virtual void MoveBack(float camDeltaX)
	{
		Vector3 localPosition = _trns.localPosition;
		localPosition.x -= camDeltaX * Speed;
		_trns.localPosition = localPosition;
	}
}
