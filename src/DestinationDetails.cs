using UnityEngine;

/// <summary>
/// Mission success popup: the reward, the time bonus from the seconds left and their total.
/// </summary>
public class DestinationDetails : MonoBehaviour {

	public tk2dTextMesh rewardText;
	public tk2dTextMesh timeBonusText;
	public tk2dTextMesh totalText;

	public void MissionSuccessDetails(int reward, int secondsLeft, bool scripted) {

		rewardText.text = reward.ToString();
		rewardText.Commit();
		timeBonusText.text = secondsLeft.ToString();
		timeBonusText.Commit();
		totalText.text = (reward + secondsLeft).ToString();
		totalText.Commit();

	}

	public void DoAnimation() {

		transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);

	}

	public void StopAnimation() {

		transform.localPosition = new Vector3(-2000f, transform.localPosition.y, transform.localPosition.z);

	}

}
