using UnityEngine;

/// <summary>
/// On a wheel's wide or vertical capsule collider: gives it its own physic material and the sizes
/// it takes on a popped tyre.
/// </summary>
public class WheelEnhance : MonoBehaviour {

	public float poppedHeight;
	public float poppedRadius;

	[System.NonSerialized]
	public PhysicMaterial mat;

	// Public so CarWheelScript can re-run it after resizing the collider.
	public void Start() {

		CapsuleCollider col = GetComponent<CapsuleCollider>();

		// Unset popped sizes are taken from the collider: a flat tyre is half as big.
		if(poppedHeight == 0) {
			poppedHeight = col.height * 0.5f;
		}
		if(poppedRadius == 0) {
			poppedRadius = col.radius * 0.5f;
		}

		mat = new PhysicMaterial();
		mat.bounciness = 0.5f;
		col.material = mat;

	}

}
