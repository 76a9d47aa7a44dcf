/*
 * Animates the visual side of one wheel from its WheelCollider and the VehicleParent state.
 * FixedUpdate eases a spin rate toward a target taken from rpm, motor torque, gear and braking,
 * steers the mesh, and blends sideways and forward skid into a slip value. While slip stays above
 * a small threshold on the ground, it grows a ribbon mesh of tire marks under a mark object
 * parented to the surface hit, with a matching screech sound. Update sets the wheel height from a
 * raycast against the ground collider, derives camber from suspension compression, moves the
 * helper colliders, and plays sparks and landing sounds. PopTire and FixTire switch the wheel
 * between popped and intact radius, grip and collider shapes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarWheelScript : MonoBehaviour {

	private float delta;
	private float fixedDelta;
	/// <summary>
	/// Yaw difference between parent and wheel captured in Awake; FixedUpdate combines it with the
	/// collider's steer angle, with the sign chosen by wheelScript.invert.
	/// </summary>
	private float steerDelta;
	private bool skidding;
	private Transform curMark;
	private Mesh tireMesh;
	/// <summary>
	/// Counts down by fixedDelta and is floored at 0. A mark segment is added only at 0, and the
	/// timer is then reset to ControlScript.tireMarkQuality, so that value sets segment spacing.
	/// </summary>
	private float skidTimer;
	private Transform curTireObj;
	/// <summary>
	/// Toggles which UV pair the next vertex pair gets, so the texture alternates along the ribbon.
	/// </summary>
	private bool curuv;
	/// <summary>
	/// Index of the first vertex colour in the fading tail; it advances by one vertex pair (2) each
	/// time the oldest quad is dropped.
	/// </summary>
	private int alphaLength;
	private bool fading;
	/// <summary>
	/// Smoothed skid intensity. Above 0.01 it counts as skidding, and it is clamped to 0..0.5 while
	/// marks are drawn.
	/// </summary>
	private float slip;
	/// <summary>
	/// Longitudinal skid amount, recomputed every step from wheelspin, e-brake, hard braking or
	/// carScript.slip.
	/// </summary>
	private float forwardSkid;
	private AudioClip screechClip;
	private float width;
	/// <summary>
	/// Current spin rate, eased toward wheelLerp at rate wheelLerpAmount; the mesh rotates about z
	/// by wheelRot * fixedDelta per step.
	/// </summary>
	private float wheelRot;
	private float wheelLerp;
	private float wheelLerpAmount;
	private CarWheelColScript wheelScript;
	private int tireMarkQuality;
	private float poppedRadius;
	/// <summary>
	/// World-space travel direction built from the car's side and forward speeds through
	/// carScript.norm.
	/// </summary>
	private Vector3 normDir;
	/// <summary>
	/// Unit vector in the mark's local space, perpendicular to travel within the ground plane. The
	/// two ribbon edges are placed at plus and minus width * dirDot along it.
	/// </summary>
	private Vector3 sideDir;
	private SparkScript sparkScr;
	private bool wasGrounded;
	private float airTime;
	
	[System.NonSerialized]
	public VehicleParent carScript;
	List<Vector3> tireVerts = new List<Vector3>();
	List<int> tireTris = new List<int>();
	List<Vector2> tireuv = new List<Vector2>();
	List<Color> tireCol = new List<Color>();
	private float targetPitch = 1;
	/// <summary>
	/// Alignment of the velocity with the wheel's forward axis, floored at 0.7, or 0.3 when popped.
	/// For example, a 60° slide gives a dot of 0.5, so dirDot becomes 0.7 and the mark is 70% as
	/// wide.
	/// </summary>
	private float dirDot = 1;
	private TireMarkScript curTireMarkScript;
	
	public WheelCollider wheelCol;
	public Transform car;
	public AudioSource screech;
	
	public int suspensionType;
	public float camberFactor;
	public bool doesSkid = true;
	public bool isSmooth;
	public bool popped;
	public Transform tire;
	public ParticleSystem spark;
	[System.NonSerialized]
	public Vector3 sparkPos;
	[System.NonSerialized]
	public Quaternion sparkRot;
	public AudioSource popSound;
	public AudioSource hitSnd;
	public AudioClip[] tireSnd;
	public AudioClip rimSnd;
	public AudioClip rimScrape;
	
	private WheelEnhance wideColWheelEnhance;
	private WheelEnhance vertColWheelEnhance;
	private MeshFilter curTireMeshFilter;
	
	void Awake () {
		// Must be read before any steering is applied to the wheel's local rotation.
		steerDelta = transform.parent.localEulerAngles.y - transform.localEulerAngles.y;
		wheelScript = wheelCol.GetComponent<CarWheelColScript>();
		carScript = car.GetComponent<VehicleParent>();
		// The WheelEnhance references are cached only when both helper colliders exist; PopTire
		// and FixTire test the same condition before using them.
		if(wheelScript.wideCol && wheelScript.vertCol){
			wideColWheelEnhance = wheelScript.wideCol.GetComponent<WheelEnhance>();
			vertColWheelEnhance = wheelScript.vertCol.GetComponent<WheelEnhance>();
		}
	}
	
	void Start () {
		tireMarkQuality = ControlScript.tireMarkQuality;
		width = wheelScript.width;
		poppedRadius = wheelScript.poppedRadius;
		if(spark){
			// Makes the spark's parent a root object, so it no longer moves as a child of the
			// wheel; its SparkScript is given this wheel as target.
			spark.transform.parent.parent = null;
			sparkScr = spark.transform.parent.GetComponent<SparkScript>();
			sparkScr.target = transform;
		}
		// Without a screech source, skidding is disabled entirely, because all skid feedback plays
		// through screech.
		if(screech){
			screechClip = screech.clip;
		}else{
			doesSkid = false;
		}
		// Vehicles with fewer than three wheels get no suspension-driven camber in Update.
		if(carScript.wheels.Length < 3)
			suspensionType = 0;
	}

	void FixedUpdate () {
		fixedDelta = ControlScript.fixedDelta;
		skidding = false;
		// Floored at 0 so the exact skidTimer == 0 test below can succeed.
		skidTimer = Mathf.Max(0, skidTimer - fixedDelta);
		if(!wheelCol.isGrounded)
			airTime = airTime + fixedDelta;
		else
			airTime = 0;
		WheelHit hit;
		wheelCol.GetGroundHit(out hit);
		
		forwardSkid = 0;
		// The wheel spins only above 1 rpm, and only if it is not an e-brake wheel or the e-brake
		// button is up.
		if(Mathf.Abs(wheelCol.rpm) > 1 && (!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake))){
			// When rpm magnitude exceeds torque magnitude, the wheel follows rolling speed. The
			// step factor fixedDelta * (5 - 4 * fixedDelta) is 1 at fixedDelta 1, so rpm 415 gives
			// a target of -20.
			if(Mathf.Abs(wheelCol.rpm) > Mathf.Abs(wheelCol.motorTorque)){
				wheelLerp = -wheelCol.rpm / 20.75f * (fixedDelta * (5 - fixedDelta * 4));
				wheelLerpAmount = 0.5f;
				forwardSkid = 0;
			}else{
				if(Mathf.Abs(carScript.sideSpeed) < Mathf.Abs(carScript.forwardSpeed) * 0.5f){
					// Covers throttle against the direction of travel: rolling backward with
					// drive, or rolling forward in manual reverse. This uses divisor 5 and half of
					// accelConstant, a softer spin than the normal case.
					if((carScript.forwardSpeed < 0 && carScript.drive > 0 && wheelScript.driven) || (carScript.forwardSpeed > 0 && 
						carScript.drive > 0 && carScript.gear == -1 && !carScript.autoShift && wheelScript.driven)){
						wheelLerp = -wheelCol.motorTorque / (5 * (carScript.autoShift ? 1 : Mathf.Abs(carScript.gear))) * Mathf.Abs(carScript.accelConstant * 0.5f) * (fixedDelta * (5 - fixedDelta * 4));
						wheelLerpAmount = 0.1f;
						if(Mathf.Abs(carScript.accelConstant) > 0.5f && wheelScript.driven){
							// Wheelspin skid starts above accelConstant 0.5. For example, 0.8
							// gives 20 * 0.3 = 6, and it caps at 10 from 1.0 upward.
							forwardSkid = 20 * Mathf.Clamp(Mathf.Abs(carScript.accelConstant) - 0.5f, 0, 0.5f);
						}
					}else{
						// Torque-driven spin is applied only on the ground; airborne driven wheels
						// are handled after this block.
						if(wheelCol.isGrounded){
							wheelLerp = -wheelCol.motorTorque / (3 * (carScript.autoShift ? 1 : Mathf.Abs(carScript.gear))) * Mathf.Abs(carScript.accelConstant) * (fixedDelta * (5 - fixedDelta * 4));
							wheelLerpAmount = 0.1f;
							if(Mathf.Abs(carScript.accelConstant) > 0.5f && wheelScript.driven){
								forwardSkid = 20 * Mathf.Clamp(Mathf.Abs(carScript.accelConstant) - 0.5f, 0, 0.5f);
							}
						}
					}
				}else{
					if(wheelCol.isGrounded){
						wheelLerp = -wheelCol.motorTorque / (3 * (carScript.autoShift ? 1 : Mathf.Abs(carScript.gear))) * Mathf.Abs(carScript.accelConstant) * (fixedDelta * (5 - fixedDelta * 4));
						wheelLerpAmount = 0.1f;
						if(Mathf.Abs(carScript.accelConstant) > 0.5f && wheelScript.driven){
							forwardSkid = 20 * Mathf.Clamp(Mathf.Abs(carScript.accelConstant) - 0.5f, 0, 0.5f);
						}
					}
				}
			}
		}else{
			wheelLerp = 0;
			wheelLerpAmount = 0.5f;
		}
		
		// An airborne driven wheel free-spins toward accelConstant, signed by gear when shifting
		// is manual, if that magnitude exceeds the current target.
		if(wheelScript.driven && !wheelCol.isGrounded){
			if(!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake)){
				wheelLerp = Mathf.Abs(carScript.accelConstant) > Mathf.Abs(wheelLerp) ? carScript.accelConstant * (carScript.autoShift ? 1 : Mathf.Sign(carScript.gear)) : wheelLerp;
				wheelLerpAmount = 0.5f;
			}
		}
		
		// A held e-brake skids in proportion to forward speed, capped at 10.
		if(carScript.ebrakeButton && wheelScript.ebrake && Mathf.Abs(carScript.forwardSpeed) > 0.01f)
			forwardSkid = Mathf.Clamp(Mathf.Abs(carScript.forwardSpeed), 0, 10);
		
		// In water and off the ground, an unpowered wheel slows to a stop at a very slow rate
		// (0.01).
		if(carScript.inWater && !wheelCol.isGrounded){
			if(((carScript.accelInput == 0 || !carScript.ignition) && wheelScript.driven) || !wheelScript.driven){
				if(!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake)){
					wheelLerp = 0;
					wheelLerpAmount = 0.01f;
				}
			}
		}
		wheelRot = Mathf.Lerp(wheelRot, wheelLerp, wheelLerpAmount * fixedDelta);
		
		transform.Rotate(0,0,wheelRot * fixedDelta);
		// Steering is applied to the mesh only once spawnTime exceeds 50.
		if(carScript.spawnTime > 50){
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, wheelCol.steerAngle - steerDelta * (wheelScript.invert ? 1 : -1), transform.localEulerAngles.z);
		}
		
		// Hard braking on vehicles with three or more wheels skids at a tenth of brake torque,
		// capped at 10. For example, torque 60 gives 6.
		if(wheelCol.brakeTorque > 70 * carScript.brake && carScript.wheels.Length >= 3){
			if(car.rigidbody.velocity.magnitude > 0.5f){
				forwardSkid = Mathf.Min(wheelCol.brakeTorque * 0.1f, 10);
			}
		}
		
		// For driven wheels, the car's own slip value overrides every earlier forwardSkid source.
		if(carScript.slip > 0){
			if(wheelScript.driven)
				forwardSkid = carScript.slip;
		}
		
		// Sideways slip, clamped to 0..10, and forwardSkid are each weighted 0.05, or 0.025 when
		// the other is also present. For example, sidewaysSlip 4 with forwardSkid 6 gives a target
		// of 0.1 + 0.15 = 0.25, approached at 0.1 * fixedDelta per step.
		if(Mathf.Abs(hit.sidewaysSlip) > 1 || forwardSkid > 0)
			slip = Mathf.Lerp(slip, Mathf.Clamp(Mathf.Abs(hit.sidewaysSlip), 0, 10) * (0.05f - 0.025f * Mathf.Abs(System.Math.Sign(forwardSkid))) + forwardSkid * (0.05f - 0.025f * Mathf.Abs(System.Math.Sign(Mathf.RoundToInt(hit.sidewaysSlip)))), 0.1f * fixedDelta);
		else
			slip = Mathf.Lerp(slip, 0, 0.1f * fixedDelta);
		
		if(slip > 0.01f)
			skidding = true;
		
		// In the else branch, doesSkid is true, which Start allows only when screech exists.
		if(!wheelCol.isGrounded || !doesSkid){
			skidding = false;
			if(screech)
				screech.enabled = false;
		}else{
			screech.enabled = true;
		}
		
		// A new segment is added only when the spacing timer has run out; between segments, only
		// the newest vertex pair is moved, further below.
		if(skidding && skidTimer == 0){
			dirDot = Mathf.Max(popped ? 0.3f : 0.7f, Mathf.Abs(Vector3.Dot(car.rigidbody.velocity.normalized, wheelCol.transform.forward)));
			normDir = carScript.norm.transform.TransformDirection(new Vector3(carScript.sideSpeed, 0, carScript.forwardSpeed));
			if(!screech.isPlaying){
				screech.Play();
				// Each skid starts at a random offset into the clip.
				screech.time = Random.Range(0f, screech.clip.length);
			}
			slip = Mathf.Clamp(slip, 0, 0.5f);
			screech.enabled = true;
			// Volume eases toward twice the slip and is then scaled by the car's volume factor,
			// floored at 0.3.
			screech.volume = Mathf.Lerp(screech.volume, slip * 2f, Mathf.Max(0.1f, slip) * fixedDelta) * Mathf.Max(0.3f, carScript.volumeFactor * 0.9f);
			targetPitch = Mathf.Lerp(targetPitch, 0.5f + slip * 2, 0.1f * fixedDelta);
			screech.pitch = targetPitch * Time.timeScale;
			// A new mark is created at the contact point below the wheel and parented to the
			// collider that was hit, so it moves with that surface. A popped wheel uses the rim
			// material, the scrape clip and the rim width.
			if(!curMark){
				curTireObj = hit.collider.transform;
				curMark = Instantiate(ControlScript.tireMark, wheelCol.transform.position + wheelCol.transform.up * -wheelCol.radius, Quaternion.identity) as Transform;
				curMark.parent = curTireObj;
				curTireMarkScript = curMark.GetComponent<TireMarkScript>();
				curTireMeshFilter = curMark.GetComponent<MeshFilter>();
				if(popped){
					curMark.renderer.material = curTireMarkScript.rimMaterial;
					screech.clip = rimScrape;
					width = wheelScript.rimWidth;
				}else{
					curTireMarkScript.isSmooth = isSmooth;
					screech.clip = screechClip;
					width = wheelScript.width;
				}
				curTireMeshFilter.mesh = new Mesh();
				tireMesh = curTireMeshFilter.mesh;
				tireVerts = new List<Vector3>();
				tireTris = new List<int>();
				tireCol = new List<Color>();
				// Rotates the travel direction 90° about the ground normal to get the sideways
				// edge direction, then converts it to the mark's local space.
				sideDir = curMark.InverseTransformDirection(Quaternion.AngleAxis(90, hit.normal) * normDir.normalized).normalized;
				// Each edge vertex is lifted 0.02 along the normal above the hit point and offset
				// by a small otherVelocity term.
				tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * width * dirDot);
				tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * -width * dirDot);
				tireuv.Add(new Vector2(0,0));
				tireuv.Add(new Vector2(1,1));
				tireCol.Add(new Color(255, 255, 255, slip));
				tireCol.Add(new Color(255, 255, 255, slip));
				curuv = true;
			}else{
				sideDir = curMark.InverseTransformDirection(Quaternion.AngleAxis(90, hit.normal) * normDir.normalized).normalized;
				// A mark ends, and the next step starts a fresh one, when the clip no longer
				// matches the popped state, when the wheel moves onto another collider, or when
				// the pair count exceeds ten times the length limit.
				if((popped && screech.clip != rimScrape) || (!popped && screech.clip == rimScrape))
					skidding = false;
				if(curTireObj != hit.collider.transform || tireVerts.Count * 0.5f > Mathf.Max(ControlScript.tireMarkLength, 30) * 10)
					skidding = false;
				// The buffers are reloaded from the mesh, because the mesh holds the ribbon
				// between steps.
				tireVerts = new List<Vector3>(tireMesh.vertices);
				tireTris = new List<int>(tireMesh.triangles);
				tireuv = new List<Vector2>(tireMesh.uv);
				tireCol = new List<Color>(tireMesh.colors);
				tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * width * dirDot);
				tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * -width * dirDot);
				// Two triangles join the previous pair (Count - 4, Count - 3) to the new pair
				// (Count - 2, Count - 1) to form one quad.
				tireTris.Add(tireVerts.Count - 2);
				tireTris.Add(tireVerts.Count - 4);
				tireTris.Add(tireVerts.Count - 3);
				tireTris.Add(tireVerts.Count - 2);
				tireTris.Add(tireVerts.Count - 3);
				tireTris.Add(tireVerts.Count - 1);
				if(!curuv){
					tireuv.Add(new Vector2(0,0));
					tireuv.Add(new Vector2(1,1));
					curuv = true;
				}else{
					tireuv.Add(new Vector2(0,1));
					tireuv.Add(new Vector2(1,0));
					curuv = false;
				}
				tireCol.Add(new Color(255, 255, 255, slip));
				tireCol.Add(new Color(255, 255, 255, slip));
				// Fading starts once the pair count passes the length limit minus 10. With a limit
				// of 30, that happens after 20 pairs.
				if(tireVerts.Count * 0.5f > Mathf.Max(ControlScript.tireMarkLength, 30) - 10){
					fading = true;
				}
				// Caps the alpha of 22 colours starting at alphaLength to a ramp of 0, 0.01, 0.05,
				// then up by 0.05 to 0.45, two vertices per step, so the oldest end of the ribbon
				// tapers out.
				if(fading){
					Color col = tireCol[alphaLength];
					tireCol[alphaLength] = new Color(255, 255, 255, Mathf.Min(0f, col.a));
					col = tireCol[alphaLength + 1];
					tireCol[alphaLength + 1] = new Color(255, 255, 255, Mathf.Min(0f, col.a));
					col = tireCol[alphaLength + 2];
					tireCol[alphaLength + 2] = new Color(255, 255, 255, Mathf.Min(0.01f, col.a));
					col = tireCol[alphaLength + 3];
					tireCol[alphaLength + 3] = new Color(255, 255, 255, Mathf.Min(0.01f, col.a));
					col = tireCol[alphaLength + 4];
					tireCol[alphaLength + 4] = new Color(255, 255, 255, Mathf.Min(0.05f, col.a));
					col = tireCol[alphaLength + 5];
					tireCol[alphaLength + 5] = new Color(255, 255, 255, Mathf.Min(0.05f, col.a));
					col = tireCol[alphaLength + 6];
					tireCol[alphaLength + 6] = new Color(255, 255, 255, Mathf.Min(0.1f, col.a));
					col = tireCol[alphaLength + 7];
					tireCol[alphaLength + 7] = new Color(255, 255, 255, Mathf.Min(0.1f, col.a));
					col = tireCol[alphaLength + 8];
					tireCol[alphaLength + 8] = new Color(255, 255, 255, Mathf.Min(0.15f, col.a));
					col = tireCol[alphaLength + 9];
					tireCol[alphaLength + 9] = new Color(255, 255, 255, Mathf.Min(0.15f, col.a));
					col = tireCol[alphaLength + 10];
					tireCol[alphaLength + 10] = new Color(255, 255, 255, Mathf.Min(0.2f, col.a));
					col = tireCol[alphaLength + 11];
					tireCol[alphaLength + 11] = new Color(255, 255, 255, Mathf.Min(0.2f, col.a));
					col = tireCol[alphaLength + 12];
					tireCol[alphaLength + 12] = new Color(255, 255, 255, Mathf.Min(0.25f, col.a));
					col = tireCol[alphaLength + 13];
					tireCol[alphaLength + 13] = new Color(255, 255, 255, Mathf.Min(0.25f, col.a));
					col = tireCol[alphaLength + 14];
					tireCol[alphaLength + 14] = new Color(255, 255, 255, Mathf.Min(0.3f, col.a));
					col = tireCol[alphaLength + 15];
					tireCol[alphaLength + 15] = new Color(255, 255, 255, Mathf.Min(0.3f, col.a));
					col = tireCol[alphaLength + 16];
					tireCol[alphaLength + 16] = new Color(255, 255, 255, Mathf.Min(0.35f, col.a));
					col = tireCol[alphaLength + 17];
					tireCol[alphaLength + 17] = new Color(255, 255, 255, Mathf.Min(0.35f, col.a));
					col = tireCol[alphaLength + 18];
					tireCol[alphaLength + 18] = new Color(255, 255, 255, Mathf.Min(0.4f, col.a));
					col = tireCol[alphaLength + 19];
					tireCol[alphaLength + 19] = new Color(255, 255, 255, Mathf.Min(0.4f, col.a));
					col = tireCol[alphaLength + 20];
					tireCol[alphaLength + 20] = new Color(255, 255, 255, Mathf.Min(0.45f, col.a));
					col = tireCol[alphaLength + 21];
					tireCol[alphaLength + 21] = new Color(255, 255, 255, Mathf.Min(0.45f, col.a));
				}
				// Past the limit, the six indices of the oldest quad are removed. The vertices
				// stay, so the remaining indices stay valid, and the fade window moves one pair
				// forward.
				if(tireVerts.Count * 0.5f > Mathf.Max(ControlScript.tireMarkLength, 30)){
					tireTris.RemoveAt(0);
					tireTris.RemoveAt(0);
					tireTris.RemoveAt(0);
					tireTris.RemoveAt(0);
					tireTris.RemoveAt(0);
					tireTris.RemoveAt(0);
					alphaLength = alphaLength + 2;
				}
			}
			if(tireVerts.Count > 0){
				tireMesh.vertices = tireVerts.ToArray();
				// The triangle list is assigned only when it holds whole triangles.
				if(tireTris.Count % 3 == 0)
					tireMesh.triangles = tireTris.ToArray();
				tireMesh.uv = tireuv.ToArray();
				tireMesh.colors = tireCol.ToArray();
				tireMesh.RecalculateNormals();
				skidTimer = ControlScript.tireMarkQuality;
			}
		}
		// Between segments, the newest edge pair is moved to the current contact, nudged slightly
		// along normDir, so the ribbon's end follows the wheel.
		if(skidding && skidTimer > 0 && tireVerts.Count > 2 && wheelCol.isGrounded && curMark){
			
			tireMesh = curTireMeshFilter.mesh;
			tireVerts[tireVerts.Count - 2] = carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + normDir * 0.02f * fixedDelta + hit.normal * 0.02f) + sideDir * width * dirDot;
			tireVerts[tireVerts.Count - 1] = carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + normDir * 0.02f * fixedDelta + hit.normal * 0.02f) + sideDir * -width * dirDot;
			tireMesh.vertices = tireVerts.ToArray();
			tireMesh.RecalculateNormals();
			tireMesh.RecalculateBounds();
		}
		
		// Finishing a mark flags its TireMarkScript as done, drops the reference but leaves the
		// object in the scene, clears the buffers and silences the screech.
		if(!skidding && curMark){
			curTireMarkScript.done = true;
			curMark = null;
			curTireObj = null;
			tireMesh = null;
			tireVerts.Clear();
			tireTris.Clear();
			tireuv.Clear();
			tireCol.Clear();
			skidTimer = 0;
			curuv = false;
			alphaLength = 0;
			fading =false;
			screech.volume = 0;
			screech.enabled = false;
			screech.pitch = Time.timeScale;
			targetPitch = Time.timeScale;
			screech.Stop();
		}
		
		// Runs the same reset when curMark reads as null but the buffers still hold data.
		if(!skidding && !curMark && tireVerts.Count > 0){
			curTireObj = null;
			tireVerts.Clear();
			tireTris.Clear();
			tireuv.Clear();
			tireCol.Clear();
			skidTimer = 0;
			curuv = false;
			alphaLength = 0;
			fading =false;
			screech.volume = 0;
			screech.enabled = false;
			screech.pitch = Time.timeScale;
			targetPitch = Time.timeScale;
			screech.Stop();
		}
	}
	
	void Update(){
		delta = ControlScript.delta;
		// Camber from wheelScript is applied as the local x rotation every frame; suspension types
		// 1 and 2 recompute it below.
		transform.localEulerAngles = new Vector3(wheelScript.camber, transform.localEulerAngles.y, transform.localEulerAngles.z);
		
		RaycastHit hitWheel;
		Ray wheelRay = new Ray();
		WheelHit wheelHit;
		wheelRay.origin = wheelCol.transform.position;
		wheelRay.direction = -wheelCol.transform.up;
		if(wheelCol.GetGroundHit(out wheelHit)){
			if (wheelHit.collider.Raycast(wheelRay, out hitWheel, wheelCol.suspensionDistance + wheelCol.radius)){
				// Places the wheel so its bottom sits on the surface, never above rest height. For
				// example, a hit distance of 0.5 with radius 0.35 gives y = -0.15.
				transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Min(0, -(hitWheel.distance - wheelCol.radius)), transform.localPosition.z);
			}
			
			// Sparks run only while popped, skidding and moving. Lifetime is the screech volume
			// times a tenth of forward speed (capped at 2), and the emission rate is at least 30.
			if(spark){
				if(popped && skidding){
					if(Mathf.Abs(carScript.forwardSpeed) > 0 || Mathf.Abs(carScript.sideSpeed) > 0){
						sparkPos = wheelHit.point;
						sparkRot = Quaternion.LookRotation(carScript.otherVelocity.normalized + carScript.norm.TransformDirection(new Vector3(carScript.sideSpeed, 0, carScript.forwardSpeed)).normalized, wheelCol.transform.up);
						spark.startLifetime = screech.volume * Mathf.Min(2, Mathf.Abs(carScript.forwardSpeed * 0.1f));
						spark.emissionRate = Mathf.Max(30f, 200f * screech.volume * Mathf.Min(1, Mathf.Abs(carScript.forwardSpeed * 0.1f)));
						if(!spark.isPlaying)
							spark.Play();
					}else if(!spark.isStopped){
						spark.Stop();
						spark.Clear();
					}
				}else if(!spark.isStopped){
						spark.Stop();
						spark.Clear();
				}
			}
			
		}else{
			// In the air, the wheel eases down toward full suspension extension.
			transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(transform.localPosition.y, -wheelCol.suspensionDistance, 0.05f * delta), transform.localPosition.z);
			if(spark && !spark.isStopped)
				spark.Stop();
		}

		// Camber follows compression. With suspensionDistance 0.2 and y 0, type 1 with
		// camberFactor 0 gives 0.2 * 40 - 20 = -12, and type 2 gives 0.2 * -30 + 15 = 9.
		switch (suspensionType) {
		case 1:
			wheelScript.camber = (wheelCol.suspensionDistance - transform.localPosition.y) * (40 + camberFactor) - (20 + camberFactor);
			break;
		case 2:
			wheelScript.camber = (wheelCol.suspensionDistance - transform.localPosition.y) * (-30) + 15;
			break;
		}
		
		if(wheelScript.wideCol && wheelScript.vertCol){
			wheelScript.wideCol.transform.localPosition = new Vector3(wheelScript.wideCol.transform.localPosition.x, transform.localPosition.y, wheelScript.wideCol.transform.localPosition.z);
			// The vertical collider is offset by half its height along the cambered up axis,
			// converting degrees to radians.
			wheelScript.vertCol.transform.localPosition = new Vector3(transform.localPosition.x - Mathf.Sin(wheelScript.camber * Mathf.Deg2Rad) * (wheelScript.vertCol.height * 0.5f), transform.localPosition.y + Mathf.Cos(wheelScript.camber * Mathf.Deg2Rad) * (wheelScript.vertCol.height * 0.5f), wheelScript.vertCol.transform.localPosition.z);
		}
		// The landing sound plays only when the wheel touches down after more than 50 units of
		// accumulated fixedDelta in the air.
		if(wheelCol.isGrounded && !wasGrounded && hitSnd && airTime > 50f){
			if(popped){
				hitSnd.clip = rimSnd;
			}else{
				if(tireSnd.Length > 0)
					hitSnd.clip = tireSnd[Random.Range(0, tireSnd.Length)];
			}
			hitSnd.Play();
			// Volume grows with speed up to 0.7; velMag 5 gives 0.35. Pitch is taken from this
			// value before volumeFactor scales it.
			hitSnd.volume = Mathf.Clamp01(carScript.velMag * 0.1f) * 0.7f;
			hitSnd.pitch = 0.6f + hitSnd.volume * 0.4f * Time.timeScale;
			hitSnd.volume *= carScript.volumeFactor;
		}
		wasGrounded = wheelCol.isGrounded;
	}
	
	/// <summary>
	/// Requires a tire mesh and a pop sound, and acts once until FixTire runs. It shrinks the
	/// radius, gives the helper colliders their popped sizes, calls Start on both WheelEnhance
	/// components again, removes bounciness, drops both grips to 0.4 and hides the tire mesh.
	/// </summary>
	private void PopTire(){
		if(!popped && tire && popSound){
			popped = true;
			wheelCol.radius = poppedRadius;
			if(wheelScript.wideCol && wheelScript.vertCol){
				wheelScript.wideCol.height = wideColWheelEnhance.poppedHeight;
				wheelScript.vertCol.height = vertColWheelEnhance.poppedHeight;
				wheelScript.wideCol.radius = wideColWheelEnhance.poppedRadius;
				wheelScript.vertCol.radius = vertColWheelEnhance.poppedRadius;
				wheelScript.vertCol.transform.localPosition = new Vector3(wheelScript.vertCol.transform.localPosition.x, poppedRadius * 0.5f, wheelScript.vertCol.transform.localPosition.z);
				wideColWheelEnhance.Start();
				vertColWheelEnhance.Start();
				wideColWheelEnhance.mat.bounciness = 0;
				vertColWheelEnhance.mat.bounciness = 0;
			}
			wheelScript.grip = 0.4f;
			wheelScript.sideGrip = 0.4f;
			tire.gameObject.SetActive(false);
			skidding = false;
			popSound.Play();
			popSound.pitch = Time.timeScale;
			popSound.volume = carScript.volumeFactor;
		}
	}
	
	/// <summary>
	/// Restores the initial radius and grips and shows the tire. The helper colliders are rebuilt
	/// from the width and radius: the wide one has height 2 * radius, and the vertical one has
	/// height equal to the radius and sits half a radius up. Bounciness goes back to 0.5.
	/// </summary>
	private void FixTire(){
		if(popped && tire){
			popped = false;
			wheelCol.radius = wheelScript.initialRadius;
			if(wheelScript.wideCol && wheelScript.vertCol){
				wheelScript.wideCol.radius = wheelScript.width;
				wheelScript.vertCol.radius = wheelScript.width;
				wheelScript.wideCol.height = wheelCol.radius * 2f;
				wheelScript.vertCol.height = wheelCol.radius;
				wheelScript.vertCol.transform.localPosition = new Vector3(wheelScript.vertCol.transform.localPosition.x, wheelCol.radius * 0.5f, wheelScript.vertCol.transform.localPosition.z);
				wideColWheelEnhance.Start();
				vertColWheelEnhance.Start();
				wideColWheelEnhance.mat.bounciness = 0.5f;
				vertColWheelEnhance.mat.bounciness = 0.5f;
			}
			wheelScript.grip = wheelScript.initialGrip;
			wheelScript.sideGrip = wheelScript.initialSideGrip;
			tire.gameObject.SetActive(true);
			skidding = false;
		}
	}
}
