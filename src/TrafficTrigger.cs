/*
 * A trigger zone that passes each entering car tagged AICar to AssignCar, and the car's instance
 * id to UnassignCar when it leaves.
 */
using UnityEngine;

public class TrafficTrigger : MonoBehaviour {

		public TrafficManager trafficManager;

		void Awake() {

			trafficManager = GameObject.Find("_TrafficManager").GetComponent<TrafficManager>();

		}

		void OnTriggerEnter( Collider other ) {

		if(other.CompareTag("AICar")) {

				trafficManager.AssignCar(other.transform);

			}
		}

		void OnTriggerExit( Collider other ) {

		if(other.CompareTag("AICar")) {

			trafficManager.UnassignCar(other.gameObject.GetInstanceID ());

			}

		}
	}
