// Stand-in for the AdMob interstitial component: there is no ad service here, so no ad exists and
// ShowInterstitial only prints a line.
using UnityEngine;

public class AdMobShowInterstitial : MonoBehaviour {

	public void ShowInterstitial() {
		Debug.Log("AdMobShowInterstitial no ad to show");
	}
}
