/*
 * Turns an arrow each frame to face its Goal around the vertical axis only. Without a Goal, it
 * keeps its last rotation.
 */
using UnityEngine;

public class ObjectiveFinder : MonoBehaviour {

	public Transform Goal; 
	
	void Update () {
		
		if(Goal){
			
			Vector3 place = Goal.position - transform.position;
			Vector3 rotation = Quaternion.LookRotation(place).eulerAngles;
			rotation.x = 0;
			rotation.z = 0;
			transform.rotation = Quaternion.Euler(rotation);
			
		}
		
	}
		
}
