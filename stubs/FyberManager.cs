// Stand-in for the ad service wrapper (FyberManager): showing an interstitial logs it and counts
// it; there is no ad network here.
using UnityEngine;

public class FyberManager : MonoBehaviour {
	public int interstitialsShown;

	public void ShowFyberInterstitial() {
		interstitialsShown++;
		Debug.Log("Interstitial ad shown");
	}
}
