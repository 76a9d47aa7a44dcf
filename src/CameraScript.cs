using UnityEngine;

/// <summary>
/// Follows the target from behind at distance, looking at it.
/// </summary>
public class CameraScript : MonoBehaviour {

	public Transform target;
	public float distance = 8f;

	// Public so ControlScript can re-run it after handing over a new target.
	public void Start() {

		Follow();

	}

	void Update() {

		Follow();

	}

	void Follow() {

		if(target) {

			transform.position = target.position - target.forward * distance;
			transform.LookAt(target);

		}

	}

}
