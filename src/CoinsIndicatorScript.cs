/*
 * Keeps the dash coin count between 0 and 5 and shows it by enabling the first that many CoinsImg
 * images.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsIndicatorScript : MonoBehaviour
{
	public static CoinsIndicatorScript Instance;

	public Image[] CoinsImg;

	private int _coinsCount;

	public int AvailableCoinsCount
	{
		get
		{
			return _coinsCount;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		_coinsCount = 5;
		Reset();
	}

	public void AddCoin(int count = 1)
	{
		if (_coinsCount >= 5)
		{
			return;
		}
		// The count is clamped to 5, so 3 plus AddCoin(5) gives 5.
		if (_coinsCount + count >= 5)
		{
			_coinsCount = 5;
		}
		else
		{
			_coinsCount += count;
		}
		Reset();
	}

	public void SubstractCoin()
	{
		if (_coinsCount > 0)
		{
			_coinsCount--;
			Reset();
		}
	}

	/// <summary>
	/// CoinsImg needs at least five images, because the second loop indexes up to the count.
	/// </summary>
	private void Reset()
	{
		for (int i = 0; i < CoinsImg.Length; i++)
		{
			CoinsImg[i].enabled = false;
		}
		for (int j = 0; j < _coinsCount; j++)
		{
			CoinsImg[j].enabled = true;
		}
	}
}
