// Stand-in for the ad service, which is not rebuilt: it shows no ad and logs the request.
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	public static AdsManager Instance;

	private void Awake()
	{
		Instance = this;
	}

	public void ShowInterstitial()
	{
		Debug.Log("Ad: interstitial requested (stand-in, no ad shown)");
	}
}
