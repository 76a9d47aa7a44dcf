/*
 * On Start, gives its rigidbody one impulse of 20 along the camera's local right-plus-forward
 * diagonal, converted to world space.
 */
using UnityEngine;

public class TestClass : MonoBehaviour {
	
	public Transform cam;
	private Vector3 cameraRelativeRight;
	
	void Start () {
		cam = Camera.main.transform;
		
		cameraRelativeRight = cam.TransformDirection(Vector3.one.x, 0.0f, Vector3.one.z);
		
		rigidbody.AddForce( cameraRelativeRight * 20.0f, ForceMode.Impulse);
	}
	
	
	
}
