using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drives the AI cars handed over by TrafficTrigger forward along their facing, keyed by their
/// GameObject's instance id, until they are let go.
/// </summary>
public class TrafficManager : MonoBehaviour {

	public float speed = 10f;

	private Dictionary<int, Transform> cars = new Dictionary<int, Transform>();

	public void AssignCar(Transform car) {

		cars[car.gameObject.GetInstanceID()] = car;

	}

	public void UnassignCar(int carId) {

		cars.Remove(carId);

	}

	void Update() {

		foreach(Transform car in cars.Values) {

			if(car) {

				car.position += car.forward * speed * Time.deltaTime;

			}

		}

	}

}
