/*
 * Shows and hides the failed-mission popup by setting only its local x, to 0 or to -2000, keeping
 * y and z.
 */
using UnityEngine;

/// <summary>
/// Mission failed popup.
/// </summary>
public class DestinationFail : MonoBehaviour {

	public void DoAnimation() {

		transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);

	}

	public void StopAnimation() {

		transform.localPosition = new Vector3(-2000f, transform.localPosition.y, transform.localPosition.z);

	}

}
