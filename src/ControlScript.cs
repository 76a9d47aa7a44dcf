/*
 * Spawns the chosen vehicle, applies stored upgrade levels to its driving stats, and publishes
 * input and settings through static fields. Awake instantiates the car so that Start can read its
 * VehicleParent, point the camera and HUD at it, and move it to a random goal point. Input reaches
 * the static axes from on-screen touch buttons, or, when MobileOff is set, from polling Input each
 * frame in Update. Update also returns a car that falls below fallLimit to the spawn point and
 * shows the reset sprite after a long crash. PauseGame toggles the time scale and the pause popup.
 */
using UnityEngine;
using System.Collections;

public class ControlScript : MonoBehaviour
{
	private GameObject vehicle;
	private GameObject newVehicle;
	private int vehicleIndex = -1;
	
	/// <summary>
	/// Fixed timestep times 100, refreshed in FixedUpdate; a 0.02 s step gives 2.
	/// </summary>
	public static float fixedDelta;
	public GameObject[] vehicles;
	public CarStats[] carstats;
	public static Vector3 spawnPoint;
	public static Vector3 spawnRot;
	public Transform mainCam;
	public static Transform cam;
	public GameObject title;
	public static bool metricUnits;
	public Transform hud;
	public Material[] hudBoostMaterials;
	public static Material[] boostMaterials;
	public static Transform tireMark;
	public Transform tireMarkObject;
	public static int tireMarkLength;
	public static int tireMarkQuality;
	public static int tireMarkTime;
	/// <summary>
	/// Static input state written by the touch handlers, by Update and by StopCar/StartCar; because
	/// it is static, it can be read without a reference to this component.
	/// </summary>
	public static float accelAxisStatic;
	public static string gasAxisStatic;
	public static float brakeAxisStatic;
	public static float steerAxisStatic;
	public static string flipAxisStatic;
	public static string rollAxisStatic;
	public static string boostButtonStatic;
	public static float ebrakeButtonStatic;
	public static string upShiftButtonStatic;
	public static string downShiftButtonStatic;
	public static string camAxisXStatic;
	public static string camAxisYStatic;
	public static string changeCamModeButtonStatic;
	public static string changeCamPosButtonStatic;
	public static string lookBackButtonStatic;
	public static string resetButtonStatic;
	public static string respawnButtonStatic;
	public static string restartButtonStatic;
	private VehicleParent newVehicleScript;
	private UIProgressBar progressBar;
	
	/// <summary>
	/// Start copies this into spawnPoint, where a fallen car is placed again; the first spawn also
	/// uses it before Start moves the car to a goal point.
	/// </summary>
	public Vector3 spawnPointSet = new Vector3(0, 7, 0);
	public Vector3 spawnRotation = Vector3.forward;
	public bool useMetricUnits = true;
	public bool setBoostPower = true;
	public float fallLimit = -300;
	public int tireMarkLengthSet = 100;
	public int tireMarkQualitySet = 10;
	public int tireMarkTimeSet = 10000;
	
	/// <summary>
	/// Indexes both vehicles and carstats, so the two arrays must line up and be long enough for
	/// any stored value.
	/// </summary>
	private int getCar;
	
	public string accelAxis = "Accel";
	public string gasAxis = "Gas";
	public string brakeAxis = "Brake";
	public string steerAxis = "Horizontal";
	public string flipAxis = "Vertical";
	public string rollAxis = "Roll";
	public string boostButton = "Boost";
	public string ebrakeButton = "EBrake";
	public string upShiftButton = "UpShift";
	public string downShiftButton = "DownShift";
	public string camAxisX = "CameraX";
	public string camAxisY = "CameraY";
	public string changeCamModeButton = "Camera Mode";
	public string changeCamPosButton = "Camera Pos";
	public string lookBackButton = "Fire2";
	public string resetButton = "Reset";
	public string respawnButton = "Respawn";
	public string restartButton = "Restart";

	private bool automaticShift = true;
	private int boostType = 1;
	
	private float crashStart;
	private float crashTimer = 7;
	private bool stopCar;
	
	public bool MobileOff;
	public static bool ebrakeStaticState;

	public static bool boostBtn;
	public static bool boostBtnStateDown;
	public static bool boostBtnStateUp;
	
	public Transform PausePopup;

	
	
	public GameObject resetCarSpr;
	
	/// <summary>
	/// Frame time in milliseconds scaled by timeScale: 0.016 s at scale 1 gives 16, and a paused
	/// game gives 0.
	/// </summary>
	public static float delta = 0;
	
	public GameManager gameManager;
	
	void Awake()
	{
		// PlayCar picks the model; a missing key falls back to the first vehicle.
		getCar=0;
		if(CryptoPlayerPrefs.HasKey("PlayCar"))
		{
			getCar = CryptoPlayerPrefs.GetInt("PlayCar");
		}
		vehicle = vehicles[getCar];
		// Done in Awake so the car exists before this class's Start reads its VehicleParent.
		newVehicle = Instantiate(vehicle, spawnPointSet, Quaternion.LookRotation(spawnRotation,Vector3.up)) as GameObject;
		
		if (PausePopup)
			PausePopup.localPosition = new Vector3  (-1000, 0, PausePopup.localPosition.z);
		
		AudioListener.pause = false;
	}

	public void  Start ()
	{
		int soundSetting=0;
		if(CryptoPlayerPrefs.HasKey("Sound"))
		{
			soundSetting = CryptoPlayerPrefs.GetInt("Sound");
		}
		else
		{
			soundSetting =1;
			CryptoPlayerPrefs.SetInt("Sound",soundSetting);
		}
		
		// A stored 1 pauses the audio listener and any other value unpauses it; a missing key is
		// first written as 1.
		if(soundSetting==1)
		{
			AudioListener.pause = true;
		}else{
			AudioListener.pause = false;
		}
		
	
		gasAxisStatic = gasAxis;
		flipAxisStatic = flipAxis;
		rollAxisStatic = rollAxis;
		boostButtonStatic = boostButton;
		upShiftButtonStatic = upShiftButton;
		downShiftButtonStatic = downShiftButton;
		camAxisXStatic = camAxisX;
		camAxisYStatic = camAxisY;
		changeCamModeButtonStatic = changeCamModeButton;
		changeCamPosButtonStatic = changeCamPosButton;
		lookBackButtonStatic = lookBackButton;
		resetButtonStatic = resetButton;
		respawnButtonStatic = respawnButton;
		restartButtonStatic = restartButton;
		
		spawnPoint = spawnPointSet;
		spawnRot = spawnRotation;
		cam = mainCam;
		boostMaterials = hudBoostMaterials;
			
		metricUnits = useMetricUnits;
			
		tireMark = tireMarkObject;
		tireMarkLength = tireMarkLengthSet;
		tireMarkQuality = tireMarkQualitySet;
		tireMarkTime = tireMarkTimeSet;
		// Gas, brake, e-brake and steering touch buttons exist only when MobileOff is clear; the
		// boost button and its bar below are always created.
		if(!MobileOff)
		{
		UIContinuousButton GasButton = UIContinuousButton.create("Gass.png", "Gass.png");
        GasButton.allowTouchBeganWhenMovedOver = true;
        GasButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        // Each pair of touch handlers sets a static axis while held and returns it to 0 on
        // release.
        GasButton.onTouchDown += delegate(UIButton sender) {
           ControlScript.accelAxisStatic = 1;
        };
        GasButton.onTouchUp += delegate(UIButton sender) {
            ControlScript.accelAxisStatic = 0;
        };

        GasButton.pixelsFromBottomRight(20, 10);
        GasButton.localScale = new Vector3(1, 1, 1);
		
		
		UIContinuousButton BrakeButton = UIContinuousButton.create("Breack.png", "Breack.png");
        BrakeButton.allowTouchBeganWhenMovedOver = true;
        BrakeButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        BrakeButton.onTouchDown += delegate(UIButton sender) {
           ControlScript.brakeAxisStatic = 1;
		   // Holding brake also drives accel to -1 and cancels any boost in progress.
		   ControlScript.accelAxisStatic = -1;
		   boostBtn=false;
				boostBtnStateDown=false;
				boostBtnStateUp=false;
        };
        BrakeButton.onTouchUp += delegate(UIButton sender) {
            ControlScript.brakeAxisStatic = 0;
			ControlScript.accelAxisStatic = 0;
        };

        BrakeButton.pixelsFromBottomRight(20, 130);
        BrakeButton.localScale = new Vector3(1, 1, 1);
		
		UIContinuousButton EBrakeButton = UIContinuousButton.create("EBreack.png", "EBreack.png");
        EBrakeButton.allowTouchBeganWhenMovedOver = true;
        EBrakeButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        EBrakeButton.onTouchDown += delegate(UIButton sender) {
           ControlScript.ebrakeButtonStatic = 1;
		   ControlScript.ebrakeStaticState = true;
        };
        EBrakeButton.onTouchUp += delegate(UIButton sender) {
            ControlScript.ebrakeButtonStatic = 0;
			ControlScript.ebrakeStaticState = false;
        };

        EBrakeButton.pixelsFromBottomRight(150, 130);
        EBrakeButton.localScale = new Vector3(1, 1, 1);
		
		UIContinuousButton LeftButton = UIContinuousButton.create("Left.png", "Left.png");
        LeftButton.allowTouchBeganWhenMovedOver = true;
        LeftButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        LeftButton.onTouchDown += delegate(UIButton sender) {
           ControlScript.steerAxisStatic= -1;
        };
        LeftButton.onTouchUp += delegate(UIButton sender) {
           	 ControlScript.steerAxisStatic = 0;
        };
		

        LeftButton.pixelsFromBottomLeft(20, 0);
        LeftButton.localScale = new Vector3(1, 1, 1);
		
		
		UIContinuousButton RightButton = UIContinuousButton.create("Right.png", "Right.png");
        RightButton.allowTouchBeganWhenMovedOver = true;
        RightButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        RightButton.onTouchDown += delegate(UIButton sender) {
           ControlScript.steerAxisStatic= 1;
        };
        RightButton.onTouchUp += delegate(UIButton sender) {
           	 ControlScript.steerAxisStatic = 0;
        };
		

        RightButton.pixelsFromBottomLeft(20, 170);
        RightButton.localScale = new Vector3(1, 1, 1);
		}
		UIButton NitrousButton = UIButton.create("Turbo empty.png", "Turbo empty.png");
        NitrousButton.allowTouchBeganWhenMovedOver = true;
        NitrousButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        NitrousButton.onTouchDown += delegate(UIButton sender) {
			boostBtn=true;
			boostBtnStateDown=true;
			boostBtnStateUp=false;
				
        };
        NitrousButton.onTouchUp += delegate(UIButton sender) {
            boostBtn=false;
			boostBtnStateDown=false;
			boostBtnStateUp=false;
				
        };

        NitrousButton.pixelsFromBottomRight(300, 30);
        NitrousButton.localScale = new Vector3(1, 1, 1);
		
		
		
		progressBar = UIProgressBar.create("Turbo full.png");
        // Places the bar 5 units right and 8 units down from the nitrous button, scaled by
        // UI.scaleFactor.
        progressBar.localPosition = new Vector3(NitrousButton.localPosition.x + 5 * UI.scaleFactor, NitrousButton.localPosition.y - 8 * UI.scaleFactor, NitrousButton.localPosition.z);
        progressBar.resizeTextureOnChange = true;
        progressBar.value = 1;

		newVehicleScript = newVehicle.GetComponent<VehicleParent>();
		
		newVehicleScript.autoShift = automaticShift;
		
		newVehicleScript.boostType = boostType;
		
		// Only raises burn rate and power to these floors, and values already higher are kept. The
		// boostBurnRate set here is assigned again further down from the stored boost level.
		if(setBoostPower)
		{
			if(boostType==2)
			{
				newVehicleScript.boostBurnRate = Mathf.Max(5,newVehicleScript.boostBurnRate);
				newVehicleScript.boostPower = Mathf.Max(0.8f,newVehicleScript.boostPower);
			}
			if(boostType==3)
			{
				newVehicleScript.boostBurnRate = Mathf.Max(3,newVehicleScript.boostBurnRate);
			}
			if(boostType==4)
			{
				newVehicleScript.boostBurnRate = Mathf.Max(3,newVehicleScript.boostBurnRate);
				newVehicleScript.boostPower = Mathf.Max(2,newVehicleScript.boostPower);
			}
		}
		
		// Start is called directly after the target and distance change, so that call runs with
		// the spawned car.
		cam.GetComponent<CameraScript>().target = newVehicle.transform;
		cam.GetComponent<CameraScript>().distance += newVehicleScript.camZoom;
		cam.GetComponent<CameraScript>().Start();
		
		
		float carEn = 0;
		float carBoost = 0;
		float carBrake=0;
		float carSpeed=0;
		// Upgrade levels are keyed by the stat name plus CarId, which is separate from the PlayCar
		// index used for carstats. A missing key leaves that bonus at 0.
		int carid = CryptoPlayerPrefs.GetInt("CarId",0);
		
		
		if(CryptoPlayerPrefs.HasKey("CarEngine"+carid.ToString()))
		{
			carEn = CryptoPlayerPrefs.GetInt("CarEngine"+carid.ToString());
			// Each level adds one seventh of the car's maximum, rounded up; if maxEngine/7 is 4.3,
			// level 3 gives 5 * 3 = 15.
			carEn = Mathf.CeilToInt(carstats[getCar].maxEngine/7)*carEn;
		}
		if(CryptoPlayerPrefs.HasKey("CarSpeed"+carid.ToString()))
		{
			carSpeed =  CryptoPlayerPrefs.GetInt("CarSpeed"+carid.ToString());
			carSpeed = (carstats[getCar].maxSpeed/7*carSpeed);
		}
		if(CryptoPlayerPrefs.HasKey("CarBrake"+carid.ToString()))
		{
			carBrake =  CryptoPlayerPrefs.GetInt("CarBrake"+carid.ToString());
			carBrake = (carstats[getCar].maxBrake/7*carBrake);
		}
		if(CryptoPlayerPrefs.HasKey("CarBoost"+carid.ToString()))
		{
			carBoost = CryptoPlayerPrefs.GetInt("CarBoost"+carid.ToString());
			// Boost uses eighths rather than sevenths, and the result is subtracted from the base
			// burn rate below.
			carBoost = (carstats[getCar].maxBurnRat/8*carBoost);
		}
		
		// Base 50 plus the engine bonus, capped at 80: a bonus of 15 gives 65, and a bonus of 40
		// gives 80.
		newVehicleScript.maxDrive = 50+carEn;
		if(newVehicleScript.maxDrive > 80)
			newVehicleScript.maxDrive = 80;
		
		// Brake is 1 plus the bonus, capped at 2.
		newVehicleScript.brake = 1+carBrake;
		if(newVehicleScript.brake > 2)
			newVehicleScript.brake = 2;
		
		// CarId 4 starts from 40 instead of 60. Either way the result is capped at 100, so 60 + 30
		// gives 90 and 60 + 50 gives 100.
		if(carid ==4)
		{
		newVehicleScript.forceMaxSpeed = 40+carSpeed;
		}
		else
		{
		newVehicleScript.forceMaxSpeed = 60+carSpeed;
		}
		if(newVehicleScript.forceMaxSpeed > 100)
			newVehicleScript.forceMaxSpeed = 100;
		
		// Burn rate is 5 minus the boost bonus with a floor of 1: a bonus of 2 gives 3.
		newVehicleScript.boostBurnRate = 5-carBoost;
		if(newVehicleScript.boostBurnRate < 1)
			newVehicleScript.boostBurnRate = 1;

		if (hud != null)
		{
			hud.gameObject.SetActive(true);
			hud.GetComponent<HUDScript>().target = newVehicle.transform;
			hud.GetComponent<HUDScript>().Start();
		}
		if(title)
		{
			title.SetActive(false);
		}
		
		//Teleporting car random Point
		newVehicle.transform.position = gameManager.goalPoints[Random.Range(0,gameManager.goalPoints.Length)].transform.position;
		
		
		
		// Runs for the life of this component, copying boost into the bar each frame.
		StartCoroutine(animateProgressBar(newVehicleScript));
	}
	
	void  Update ()
	{
		delta = Time.deltaTime*1000*Time.timeScale;
		if(Input.GetButtonDown(restartButton))
		{
			// timeScale is global and survives a scene load, so it is set back to 1 here in case
			// the game was paused.
			Time.timeScale = 1;
			Application.LoadLevel(Application.loadedLevel);
		}
		// With MobileOff set, the static inputs are overwritten from Input every frame, which also
		// replaces values set by StopCar or StartCar.
		if(MobileOff)
		{
			accelAxisStatic = Input.GetAxis(accelAxis);
			brakeAxisStatic = Input.GetAxis(brakeAxis);
			steerAxisStatic = Input.GetAxis(steerAxis);
		}
		
		if(MobileOff)
		{
			if(Input.GetButton(ebrakeButton))
			{
				ebrakeButtonStatic = 1;
				ControlScript.ebrakeStaticState = true;
			}
			else
			{
				ebrakeButtonStatic = 0;
				ControlScript.ebrakeStaticState = false;
			}
			
			if(Input.GetButton(boostButton))
			{
				boostBtn =true;
				boostBtnStateDown=true;
				boostBtnStateUp=false;
			}
			else
			{
				boostBtn =false;
				boostBtnStateDown=false;
				boostBtnStateUp=false;
			}
		}
		
		if(newVehicle != null)
		{
			// A car below fallLimit is moved back to spawnPoint, facing spawnRot, with all
			// velocity cleared.
			if (newVehicle.transform.position.y < fallLimit)
			{	
				newVehicle.rigidbody.MovePosition(spawnPoint);
				newVehicle.rigidbody.MoveRotation(Quaternion.LookRotation(spawnRot,Vector3.up));
				newVehicle.rigidbody.velocity = Vector3.zero;
				newVehicle.rigidbody.angularVelocity = Vector3.zero;
			}
			
			
			if (newVehicleScript)
			{
				// While crashing and not fully grounded, a new DisplayResetButton starts every
				// frame; any other state hides the sprite at once.
				if(newVehicleScript.crashing && !newVehicleScript.allGrounded)
				{
					StartCoroutine(DisplayResetButton());
				}
				else
				{
					resetCarSpr.SetActive(false);
				}
			}
		}

	}
	
	void  FixedUpdate ()
	{
		fixedDelta = Time.fixedDeltaTime*100;
	}
	
	IEnumerator animateProgressBar(VehicleParent vehicleScript)
	{
		while (true)
		{
			// Yielding 0 resumes on the next frame, so the bar is updated once per frame.
			progressBar.value = vehicleScript.boost;
			yield return 0;
		}
	}
	
	public void ResetCar()
	{
		if (newVehicle != null)
		{
			// Lifts the car 3 units from where it is, turns it to spawnRot and clears velocity;
			// the fall reset instead moves it to spawnPoint.
			newVehicle.rigidbody.MovePosition(newVehicle.transform.position+new Vector3(0,3,0));
			newVehicle.rigidbody.MoveRotation(Quaternion.LookRotation(spawnRot,Vector3.up));
			newVehicle.rigidbody.velocity = Vector3.zero;
			newVehicle.rigidbody.angularVelocity = Vector3.zero;
		}
	}
	
	public void StopCar()
	{
		// Holds the brake and e-brake and clears throttle and boost; StartCar releases them but
		// leaves throttle at 0.
		stopCar = true;
		brakeAxisStatic = 1;
		accelAxisStatic = 0;
		boostBtn=false;
				boostBtnStateDown=false;
				boostBtnStateUp=false;
		ebrakeButtonStatic = 1;
		ebrakeStaticState = true;
	}
	public void StartCar()
	{
		stopCar = false;
		brakeAxisStatic = 0;
		accelAxisStatic = 0;
		ebrakeButtonStatic = 0;
		ebrakeStaticState = false;
	}
	
	//For Reset button
	IEnumerator DisplayResetButton()
	{
		// WaitForSeconds counts scaled time, so time spent paused does not count toward the 7
		// seconds.
		yield return new WaitForSeconds(crashTimer);
		
		if(newVehicleScript.crashing)
		{
			resetCarSpr.SetActive(true);
		}
	}
	
	public void PauseGame()
	{
		// Any positive scale pauses and shows the popup at x 0; a scale of 0 resumes at 1 and
		// moves the popup back to -1000.
		if (Time.timeScale > 0)
		{
			if (PausePopup)
			{
				PausePopup.localPosition = new Vector3  (0, 0, PausePopup.localPosition.z);
			}
			Time.timeScale = 0;

		}
		else
		{
			if (PausePopup)
			{
				PausePopup.localPosition = new Vector3  (-1000, 0, PausePopup.localPosition.z);
			}
			Time.timeScale = 1;
		}
		

	}
	void LoadGame()
	{
		// The target scene name is stored in Loading.levelToLoad before the Loading scene is
		// opened.
		Loading.levelToLoad = "Main Menu";
		Application.LoadLevel("Loading");
	}
}
