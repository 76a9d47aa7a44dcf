using UnityEngine;

/// <summary>
/// The car. Each physics step it reads ControlScript's input statics, drives its wheel colliders,
/// and keeps the speed, gear, boost, stunt and crash state that ControlScript, HUDScript and
/// CarWheelScript read.
/// </summary>
public class VehicleParent : MonoBehaviour {

	// Speeds are measured in the frame of norm, which faces the car's forward.
	public Transform norm;
	public CarWheelScript[] wheels;
	public AudioSource engine;
	public bool hasEngine = true;

	public float maxDrive = 50f;
	public float brake = 1f;
	public float forceMaxSpeed = 60f;
	public float maxSteer = 30f;
	public int gears = 5;
	public bool autoShift = true;
	public float minPitch = 0.5f;
	public float maxPitch = 2f;
	public float camZoom;

	public int boostType = 1;
	public float boostPower = 1f;
	public float boostBurnRate = 5f;
	public float volumeFactor = 1f;

	[System.NonSerialized]
	public float boost = 1f;
	[System.NonSerialized]
	public float tempBoost;
	[System.NonSerialized]
	public int boostChain;
	[System.NonSerialized]
	public bool boosting;

	[System.NonSerialized]
	public float forwardSpeed;
	[System.NonSerialized]
	public float sideSpeed;
	[System.NonSerialized]
	public float velMag;
	[System.NonSerialized]
	public int gear;
	[System.NonSerialized]
	public float drive;
	[System.NonSerialized]
	public float accelConstant;
	[System.NonSerialized]
	public float accelInput;
	[System.NonSerialized]
	public float slip;
	[System.NonSerialized]
	public bool ebrakeButton;

	[System.NonSerialized]
	public bool allGrounded;
	[System.NonSerialized]
	public bool oneGrounded;
	[System.NonSerialized]
	public bool drifting;
	[System.NonSerialized]
	public float driftDist;
	[System.NonSerialized]
	public float airDistance;
	[System.NonSerialized]
	public float airHeight;
	[System.NonSerialized]
	public bool crashing;
	[System.NonSerialized]
	public float score;
	[System.NonSerialized]
	public float tempScore;
	[System.NonSerialized]
	public float spawnTime;

	[System.NonSerialized]
	public bool ignition = true;
	[System.NonSerialized]
	public bool inWater;
	// Velocity of what the car stands on; the ground here does not move.
	[System.NonSerialized]
	public Vector3 otherVelocity;

	private float takeOffHeight;

	void Start() {
		// A car that starts in the air, as at spawn, measures its jump from where it started.
		takeOffHeight = transform.position.y;
	}

	void FixedUpdate() {
		float dt = Time.fixedDeltaTime;
		spawnTime += ControlScript.fixedDelta;

		accelInput = ControlScript.accelAxisStatic;
		ebrakeButton = ControlScript.ebrakeStaticState;
		accelConstant = ignition ? accelInput : 0;

		Vector3 localVel = norm.InverseTransformDirection(rigidbody.velocity);
		forwardSpeed = localVel.z;
		sideSpeed = localVel.x;
		velMag = rigidbody.velocity.magnitude;

		// Braking slows the car while it rolls forward; from a stop the same input backs it up.
		float braking = Mathf.Max(ControlScript.brakeAxisStatic, -accelConstant);
		bool reversing = braking > 0 && forwardSpeed < 0.5f;
		drive = reversing ? -braking * maxDrive * 0.5f : Mathf.Max(0, accelConstant) * maxDrive;
		float brakeTorque = reversing ? 0 : braking * 100f * brake;

		bool wasGrounded = oneGrounded;
		int grounded = 0;
		foreach(CarWheelScript wheel in wheels){
			CarWheelColScript colScript = wheel.wheelCol.GetComponent<CarWheelColScript>();
			if(wheel.wheelCol.isGrounded){
				grounded++;
			}
			wheel.wheelCol.motorTorque = colScript.driven ? drive * colScript.grip : 0;
			// The handbrake locks its wheels, and a locked tyre lets go of most of its sideways grip.
			bool locked = ebrakeButton && colScript.ebrake;
			wheel.wheelCol.brakeTorque = locked ? 200f * brake : brakeTorque;
			wheel.wheelCol.sidewaysFriction = new WheelFrictionCurve { stiffness = colScript.sideGrip * (locked ? 0.25f : 1f) };
			// Only the front wheels steer.
			if(norm.InverseTransformPoint(wheel.wheelCol.transform.position).z > 0){
				wheel.wheelCol.steerAngle = ControlScript.steerAxisStatic * maxSteer;
			}
		}
		allGrounded = grounded == wheels.Length;
		oneGrounded = grounded > 0;
		crashing = Vector3.Dot(norm.up, Vector3.up) < 0.3f;

		boosting = ControlScript.boostBtn && boost > 0 && ignition;
		if(boosting){
			boost = Mathf.Max(0, boost - boostBurnRate * 0.05f * dt);
			rigidbody.AddForce(norm.forward * boostPower * 10f, ForceMode.Acceleration);
		}else if(velMag > forceMaxSpeed){
			rigidbody.velocity = rigidbody.velocity.normalized * forceMaxSpeed;
		}

		if(autoShift){
			if(forwardSpeed < -0.5f){
				gear = -1;
			}else if(forwardSpeed < 0.5f && accelConstant <= 0){
				gear = 0;
			}else{
				gear = Mathf.Clamp(1 + (int)(forwardSpeed / (forceMaxSpeed / gears)), 1, gears);
			}
		}

		// Full throttle from a near stop spins the driven wheels.
		slip = oneGrounded && accelConstant > 0.5f && Mathf.Abs(forwardSpeed) < 3f ? accelConstant * 2f : 0;

		if(hasEngine && engine){
			engine.pitch = Mathf.Lerp(minPitch, maxPitch, Mathf.Abs(forwardSpeed) / forceMaxSpeed) * Time.timeScale;
		}

		Stunts(wasGrounded, dt);
	}

	/// <summary>
	/// Drifts and jumps build a stunt score and a boost refill; landing them pays both out and lengthens
	/// the chain, crashing loses them.
	/// </summary>
	void Stunts(bool wasGrounded, float dt) {
		bool wasDrifting = drifting;
		drifting = oneGrounded && !crashing && Mathf.Abs(sideSpeed) > 3f;
		if(drifting){
			if(!wasDrifting){
				driftDist = 0;
			}
			driftDist += velMag * dt;
			StuntGain(velMag * dt);
		}

		if(!oneGrounded && !crashing){
			if(wasGrounded){
				airDistance = 0;
				airHeight = 0;
				takeOffHeight = transform.position.y;
			}
			float flat = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z).magnitude * dt;
			airDistance += flat;
			airHeight = Mathf.Max(airHeight, transform.position.y - takeOffHeight);
			StuntGain(flat);
		}

		if(crashing){
			tempScore = 0;
			tempBoost = 0;
			boostChain = 0;
		}else if(oneGrounded && !drifting && tempScore > 0){
			boostChain++;
			score += tempScore * boostChain;
			boost = Mathf.Min(1, boost + tempBoost);
			tempScore = 0;
			tempBoost = 0;
		}
	}

	void StuntGain(float distance) {
		tempScore += distance * 10f;
		tempBoost = Mathf.Min(1, tempBoost + distance * 0.01f);
	}

}
