using UnityEngine;

/// <summary>
/// Settings of one wheel collider: which inputs drive it, its tyre sizes and grips; the initial
/// radius and grips are recorded at start so a popped tyre can be fixed.
/// </summary>
public class CarWheelColScript : MonoBehaviour {

	public bool driven;
	public bool ebrake;
	public bool invert;
	public float width = 0.2f;
	public float rimWidth = 0.1f;
	public float poppedRadius = 0.25f;
	public float camber;
	public float grip = 1f;
	public float sideGrip = 1f;
	public CapsuleCollider wideCol;
	public CapsuleCollider vertCol;

	[System.NonSerialized]
	public float initialRadius;
	[System.NonSerialized]
	public float initialGrip;
	[System.NonSerialized]
	public float initialSideGrip;

	void Start() {

		initialRadius = GetComponent<WheelCollider>().radius;
		initialGrip = grip;
		initialSideGrip = sideGrip;

	}

}
