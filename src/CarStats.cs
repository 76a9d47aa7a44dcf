/*
 * Serializable per-car tuning limits with default values, identified by carId.
 */
using UnityEngine;

[System.Serializable] 
public class CarStats{
	public int carId;
	public int maxEngine = 30;
	public float maxSpeed = 40;
	public float maxBrake = 1;
	public float maxFillRate = 0.8f;
	public float maxBurnRat = 5;
}
