/*
 * Each frame, moves the spark object to the spark position and rotation held by target's
 * CarWheelScript; with no target it stays where it is.
 */
using UnityEngine;

public class SparkScript : MonoBehaviour {
	[System.NonSerialized]
	public Transform target;

	// Update is called once per frame
	void Update () {
		if(target != null){
			transform.position = target.GetComponent<CarWheelScript>().sparkPos;
			transform.rotation = target.GetComponent<CarWheelScript>().sparkRot;
		}
	}
}
