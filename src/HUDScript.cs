/*
 * Draws the driving HUD for the vehicle in target: boost and rpm meter fills, speed, gear, boost
 * chain, a stunt readout and score texts, with each TextMesh copied onto optional shadow copies.
 * Start reads the VehicleParent once, picks the meter meshes and a per-instance boost material by
 * boostType, and fixes the distance and speed units. Update relies on that setup, so target must
 * be set before Start runs. Each frame Update decides whether a drift or jump is showing, eases
 * meter cutoffs and colours toward the vehicle state, and pins every element to a fixed viewport
 * point of cam. OnGUI lets the player scale the HUD by changing cam's orthographic size.
 */
using UnityEngine;
using ArabicSupport;
using ZKWCryptoPlayerPrefs;

public class HUDScript : MonoBehaviour {

	/// <summary>
	/// VehicleParent taken from target in Start; Update reads it every frame for boost, speed,
	/// gear, stunt and score values.
	/// </summary>
	private VehicleParent targetScript;

	public Transform target;
	/// <summary>
	/// Sine of 15 times the game time, refreshed each Update and shared by the boost and rpm colour
	/// pulses.
	/// </summary>
	private float timeSin;
	public Camera cam;
	public Transform meters;
	public Transform boostMeter;
	public Transform tempBoostMeter;
	/// <summary>
	/// Boost colour chosen in Start; every later boost and temporary boost colour target is an
	/// offset from it.
	/// </summary>
	private Color initialBoostColor;
	public Transform rpmMeter;
	public Transform meterShade;
	public Transform meterBack;
	public Transform speedometer;
	public Transform speedometerShadow;

	private Material boostMat;
	private Material tempBoostMat;

	public Transform stuntScore;
	public Transform stuntScoreShadow0;
	public Transform stuntScoreShadow1;
	public Transform stuntScoreShadow2;
	public Transform stuntScoreShadow3;

	public Transform stuntScoreSmall;
	public Transform stuntScoreShadowSmall0;
	public Transform stuntScoreShadowSmall1;
	public Transform stuntScoreShadowSmall2;
	public Transform stuntScoreShadowSmall3;

	public Transform totalScore;
	public Transform totalScoreShadow0;
	public Transform totalScoreShadow1;
	public Transform totalScoreShadow2;
	public Transform totalScoreShadow3;

	public Transform tempScore;
	public Transform tempScoreShadow0;
	public Transform tempScoreShadow1;
	public Transform tempScoreShadow2;
	public Transform tempScoreShadow3;

	public Transform gear;
	public Transform gearShadow;

	public Transform chainNumber;
	public Transform chainNumberShadow;

	/// <summary>
	/// Current stunt label, either "Drift: ", "Jump: " or empty; Update compares it by value to
	/// detect a switch between drift and jump.
	/// </summary>
	private string stuntIndicate;
	/// <summary>
	/// Stunt text saved when a new stunt starts, shown in the small score line while stuntTimer is
	/// running.
	/// </summary>
	private string stuntTextPrev;
	/// <summary>
	/// stunting is this frame's state and wasStunting the previous frame's; stunting true with
	/// wasStunting false marks the first frame of a stunt.
	/// </summary>
	private bool stunting;
	private bool wasStunting;
	/// <summary>
	/// Set to 100 while a stunt lasts, then counts down by 0.02 times ControlScript.delta per
	/// frame; reaching 0 starts sliding the stunt text away.
	/// </summary>
	private float stuntTimer;
	/// <summary>
	/// Downward viewport offset of the stunt text, eased toward 0.5 when idle and back to 0 while a
	/// stunt is active.
	/// </summary>
	private float stuntPos;

	public Mesh comboostMeter;
	public Mesh comboostMeterBack;
	public GameObject comboostMeterShade;
	public GameObject comboostText;

	/// <summary>
	/// Multiplier and suffix for stunt distances: 1 and " m" in metric units, 1.094 and " yds"
	/// otherwise.
	/// </summary>
	private float distUnit;
	private string distUnitName;

	private float speedUnit;

	public Light guiLight;

	/// <summary>
	/// Indexed by boostType, so it needs an entry for every boostType the vehicle may use.
	/// </summary>
	public Color[] boostColors;
	/// <summary>
	/// Either 0 or -1; -1 darkens the idle boost colour by 0.05 per channel.
	/// </summary>
	private float boostTypeConstant;
	// Use this for initialization
	public void Start () {

		// Boost types 1 and 3 swap in the combo meter meshes and show their shade and text.
		if(target != null){

			targetScript = target.GetComponent<VehicleParent>();

			if(targetScript.boostType == 1 || targetScript.boostType == 3){
				meters.GetComponent<MeshFilter>().mesh = comboostMeter;
				meterBack.GetComponent<MeshFilter>().mesh = comboostMeterBack;
				comboostMeterShade.SetActive(true);
				comboostText.SetActive(true);
			}
		}

		// The copy means colour and cutoff edits change only this meter, not other users of the
		// shared material.
		boostMat = new Material(boostMeter.renderer.material);
		boostMeter.renderer.material = boostMat;

		if(targetScript){
				boostMat.SetColor("_Color", boostColors[targetScript.boostType]);
		}

		initialBoostColor = boostMat.GetColor("_Color");

		// The temporary meter's material is copied from the boost material already tinted above,
		// so both start in the same colour; other boost types hide the temporary meter.
		if(targetScript.boostType == 1 || targetScript.boostType == 3){

			tempBoostMat = new Material(boostMeter.renderer.material);
			tempBoostMeter.renderer.material = tempBoostMat;

		}else{
			tempBoostMeter.gameObject.SetActive(false);
		}

		distUnit = ControlScript.metricUnits ? 1f : 1.094f;
		distUnitName = ControlScript.metricUnits ? " m" : " yds";
	
		// 3.599 and 2.237 are close to the km/h and mph factors for a speed in metres per second,
		// so 10 displays as 36 or 22 after rounding.
		speedUnit = ControlScript.metricUnits ? 3.599f : 2.237f;
	}
	
	/// <summary>
	/// Draws a label and a slider that set cam's orthographic size between 2 and 7; elements are
	/// placed at viewport points, so a larger size shrinks the HUD without moving its anchors.
	/// </summary>
	private void OnGUI(){

		GUI.Label (new Rect (ScreenPositionUtility.NormalViewPos (new Vector2 (0.02f, 0.15f)).x, ScreenPositionUtility.NormalViewPos (new Vector2 (0.02f, 0.15f)).y, 100, 100), "HUD Size");
		
		cam.orthographicSize = GUI.HorizontalSlider (new Rect (ScreenPositionUtility.NormalViewPos (new Vector2 (0.02f, 0.2f)).x, ScreenPositionUtility.NormalViewPos (new Vector2 (0.02f, 0.2f)).y, ScreenPositionUtility.NormalViewPos (new Vector2 (0.1f, 0.01f)).x, 20f), cam.orthographicSize, 2f, 7f);

	}

	// Update is called once per frame
	private void Update () {

		// Screens narrower than 1920 raise the ratio, up to 2x, so the text shadow offsets
		// stay visible at low resolution.
		float hRatio = Mathf.Clamp(1920f / Screen.width, 1f, 2f);

		// Starting from 100, the timer reaches 0 after 5000 frames when delta is 1.
		stuntTimer = Mathf.Max(0f, stuntTimer - (0.02f * ControlScript.delta));

		wasStunting = stunting;

		// A drift counts only once its rounded distance is above zero. Going straight from a jump
		// to a drift first clears the label for one frame with stunting false, so the next frame
		// starts a new stunt and the jump result is saved in stuntTextPrev.
		if(targetScript.drifting && Mathf.Round(targetScript.driftDist) > 0f){
			if(stuntIndicate == "Jump: "){

				stuntIndicate = string.Empty;
				
				stunting = false;

			}else{
				stuntIndicate = "Drift: ";

				stunting = true;
			}

			stuntTimer = 100f;

		}else if(!targetScript.oneGrounded && !targetScript.crashing){
			if(stuntIndicate == "Drift: "){

				stuntIndicate = string.Empty;

				stunting = false;

			}else{
				stuntIndicate = "Jump: ";

				stunting = true;
			}

			stuntTimer = 100f;

		}else{
			// In this case the stunt ends but stuntIndicate and stuntTimer are left as they are,
			// so the result stays on screen until the timer runs out.
			stunting = false;
		}

		timeSin = Mathf.Sin(Time.time * 15f);

		// Boost types 1, 2 and 4 dim the idle bar unless boost is full or active; all other types
		// never dim.
		boostTypeConstant = targetScript.boostType == 1 || targetScript.boostType == 2 || targetScript.boostType == 4 ? targetScript.boost == 1f || targetScript.boosting ? 0 : -1 : 0;

		// Cutoff moves 10% of the way to 1 - boost each frame; with boost 0.5 and cutoff 0 it goes
		// 0.05, then 0.095, and so on. A full boost gives cutoff 0, a full bar.
		boostMeter.renderer.material.SetFloat("_Cutoff", Mathf.Lerp(boostMeter.renderer.material.GetFloat("_Cutoff"), 1f - targetScript.boost, 0.1f));

		// While boosting, the colour pulses 0.05 to 0.1 above the base per channel with |timeSin|;
		// otherwise it rests at the base or 0.05 below it.
		boostMeter.renderer.material.SetColor("_Color", Color.Lerp(boostMeter.renderer.material.GetColor("_Color"), targetScript.boosting  ? new Color(initialBoostColor.r + 0.05f + 0.05f * Mathf.Abs(timeSin), initialBoostColor.g + 0.05f + 0.05f * Mathf.Abs(timeSin), initialBoostColor.b + 0.05f + 0.05f * Mathf.Abs(timeSin), 1f) : new Color(initialBoostColor.r + 0.05f * boostTypeConstant, initialBoostColor.g + 0.05f * boostTypeConstant, initialBoostColor.b + 0.05f * boostTypeConstant, 1f), 0.02f * ControlScript.delta));

		if(targetScript.boostType == 1 || targetScript.boostType == 3){

			// The temporary meter fills the same way from tempBoost, pulsing 0.1 to 0.15 below the
			// base when full and sitting 0.2 below otherwise.
			tempBoostMeter.renderer.material.SetFloat("_Cutoff", Mathf.Lerp(tempBoostMeter.renderer.material.GetFloat("_Cutoff"), 1f - targetScript.tempBoost, 0.1f));
		
			tempBoostMeter.renderer.material.SetColor("_Color", Color.Lerp(tempBoostMeter.renderer.material.GetColor("_Color"), targetScript.tempBoost == 1f  ? new Color(initialBoostColor.r - 0.15f + 0.05f * Mathf.Abs(timeSin), initialBoostColor.g - 0.15f + 0.05f * Mathf.Abs(timeSin), initialBoostColor.b - 0.15f + 0.05f * Mathf.Abs(timeSin), 1f) : new Color(initialBoostColor.r - 0.2f, initialBoostColor.g - 0.2f, initialBoostColor.b - 0.2f, 1f), 0.02f * ControlScript.delta));
		}


		meterBack.renderer.material.SetColor("_Color", Color.Lerp(meterBack.renderer.material.GetColor("_Color"), targetScript.boosting ? new Color(0.5f, 0.52f, 0.6f, 0.7f) : new Color(0.4f, 0.42f, 0.5f, 0.7f), 0.02f * ControlScript.delta));

		// The timeScale check keeps the denominator, (maxPitch - minPitch) times timeScale, from
		// being zero. Example: minPitch 0.5, maxPitch 1.5, pitch 1 and timeScale 1 give rpmValue
		// 0.5, cutoff 0.5, red 0.6 and green 0.8.
		if(targetScript.hasEngine && Time.timeScale > 0f){
			float rpmValue = (targetScript.engine.pitch - targetScript.minPitch * Time.timeScale) / (targetScript.maxPitch * Time.timeScale - targetScript.minPitch * Time.timeScale);
			
			rpmMeter.renderer.material.SetFloat("_Cutoff", 1f - rpmValue);
			rpmMeter.renderer.material.SetColor("_Color", new Color(rpmValue * 1.2f, Mathf.Max(1.2f - rpmValue, 0.2f) + 0.1f, 0.1f + timeSin * 0.1f * (rpmValue)));
		}




		// All meter parts share the viewport anchor (0.02, 0.04) near the bottom-left; their
		// distance from the camera, from 2 to 3, orders the layers, with the back plate farthest.
		meters.position = cam.ViewportToWorldPoint(new Vector3(0.02f, 0.04f, 2f));
	
		boostMeter.position = cam.ViewportToWorldPoint(new Vector3(0.02f, 0.04f, 2.001f));
		tempBoostMeter.position = cam.ViewportToWorldPoint(new Vector3(0.02f, 0.04f, 2.002f));

		// A positive stuntPos pushes the stunt text down from the bottom centre and past the
		// screen edge.
		stuntScore.position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.04f - stuntPos, 1f));

		totalScore.position = cam.ViewportToWorldPoint(new Vector3(0.97f, 0.95f, 1f));

		meterShade.position = cam.ViewportToWorldPoint(new Vector3(0.02f, 0.04f, 2f));
		meterBack.position = cam.ViewportToWorldPoint(new Vector3(0.02f, 0.04f, 3f));

		rpmMeter.position = cam.ViewportToWorldPoint(new Vector3(0.02f, 0.04f, 2.001f));




		// On the ground the larger of forward and sideways speed is shown, in the air the full
		// velocity magnitude; the rounded value is capped at 9999.
		float textSpeed = targetScript.oneGrounded ? Mathf.Max(Mathf.Abs(targetScript.forwardSpeed), Mathf.Abs(targetScript.sideSpeed)) : targetScript.velMag;
		speedometer.GetComponent<TextMesh>().text = (Mathf.Min(9999f, Mathf.Round(textSpeed * speedUnit))).ToString();

		if(speedometerShadow){
			speedometerShadow.GetComponent<TextMesh>().text = speedometer.GetComponent<TextMesh>().text;
		}



		// Positive gears show their number, 0 shows N and negative gears show R.
		gear.GetComponent<TextMesh>().text = targetScript.gear > 0 ? targetScript.gear.ToString() : targetScript.gear == 0 ? "N" : "R";

		if(gearShadow){
			gearShadow.GetComponent<TextMesh>().text = gear.GetComponent<TextMesh>().text;
		}




		chainNumber.GetComponent<TextMesh>().text = "x" + targetScript.boostChain.ToString();

		if(chainNumberShadow){
			chainNumberShadow.GetComponent<TextMesh>().text = chainNumber.GetComponent<TextMesh>().text;
		}



		// Jump and drift HUD display
		if(stunting){
			// On the first frame of a stunt the text still holds the previous result, so it is
			// saved for the small line before being overwritten.
			if(!wasStunting){
				stuntTextPrev = stuntScore.GetComponent<TextMesh>().text;
			}
				// Distances are rounded and formatted with n0: a drift of 123.4 reads "Drift: 123
				// m", or "Drift: 135 yds" in non-metric units. Jumps show the larger of air
				// distance and air height.
				stuntScore.GetComponent<TextMesh>().text = stuntIndicate + (stuntIndicate == "Drift: " ? Mathf.Round(targetScript.driftDist * distUnit).ToString("n0") + distUnitName : Mathf.Round(Mathf.Max(targetScript.airDistance, targetScript.airHeight) * distUnit).ToString("n0") + distUnitName);

		}else if(targetScript.crashing && stuntIndicate == "Jump: "){
			// A crash that ends a jump replaces its distance with "Crashed".
			stuntScore.GetComponent<TextMesh>().text = "Crashed";
		}

		// Shadows are updated only when all four are assigned.
		if(stuntScoreShadow0 && stuntScoreShadow1 && stuntScoreShadow2 && stuntScoreShadow3){
			stuntScoreShadow0.GetComponent<TextMesh>().text = stuntScore.GetComponent<TextMesh>().text;
			stuntScoreShadow1.GetComponent<TextMesh>().text = stuntScore.GetComponent<TextMesh>().text;
			stuntScoreShadow2.GetComponent<TextMesh>().text = stuntScore.GetComponent<TextMesh>().text;
			stuntScoreShadow3.GetComponent<TextMesh>().text = stuntScore.GetComponent<TextMesh>().text;
		}

		// Once the timer runs out the text slides down slowly; past 0.25 both texts are cleared,
		// so the next stunt saves an empty previous result.
		if(stuntTimer == 0f){

			stuntPos = Mathf.Lerp(stuntPos, 0.5f, 0.002f * ControlScript.delta);

			if(stuntPos > 0.25f){
				stuntScore.GetComponent<TextMesh>().text = string.Empty;
				stuntTextPrev = string.Empty;
			}

		}else{

			// While the timer runs, the text eases back up and the small line shows the saved
			// previous result.
			stuntPos = Mathf.Lerp(stuntPos, 0f, 0.01f  * ControlScript.delta);

			stuntScoreSmall.GetComponent<TextMesh>().text = stuntTextPrev;

			if(stuntScoreShadowSmall0 && stuntScoreShadowSmall1 && stuntScoreShadowSmall2 && stuntScoreShadowSmall3){
				stuntScoreShadowSmall0.GetComponent<TextMesh>().text = stuntTextPrev;
				stuntScoreShadowSmall1.GetComponent<TextMesh>().text = stuntTextPrev;
				stuntScoreShadowSmall2.GetComponent<TextMesh>().text = stuntTextPrev;
				stuntScoreShadowSmall3.GetComponent<TextMesh>().text = stuntTextPrev;
			}
		}

		if(stuntScoreShadow0 && stuntScoreShadow1 && stuntScoreShadow2 && stuntScoreShadow3){
			// The four shadows sit 0.012 * hRatio to the right of, below, left of and above the
			// text, for example 0.018 on a 1280-pixel-wide screen.
			stuntScoreShadow0.localPosition = new Vector3(0.012f * hRatio, stuntScoreShadow0.localPosition.y, stuntScoreShadow0.localPosition.z);
			stuntScoreShadow1.localPosition = new Vector3(stuntScoreShadow1.localPosition.x, -0.012f * hRatio, stuntScoreShadow1.localPosition.z);
			stuntScoreShadow2.localPosition = new Vector3(-0.012f * hRatio, stuntScoreShadow2.localPosition.y, stuntScoreShadow2.localPosition.z);
			stuntScoreShadow3.localPosition = new Vector3(stuntScoreShadow3.localPosition.x, 0.012f * hRatio, stuntScoreShadow3.localPosition.z);
		}

		if(stuntScoreShadowSmall0 && stuntScoreShadowSmall1 && stuntScoreShadowSmall2 && stuntScoreShadowSmall3){
			stuntScoreShadowSmall0.localPosition = new Vector3(0.012f * hRatio, stuntScoreShadowSmall0.localPosition.y, stuntScoreShadowSmall0.localPosition.z);
			stuntScoreShadowSmall1.localPosition = new Vector3(stuntScoreShadowSmall1.localPosition.x, -0.012f * hRatio, stuntScoreShadowSmall1.localPosition.z);
			stuntScoreShadowSmall2.localPosition = new Vector3(-0.012f * hRatio, stuntScoreShadowSmall2.localPosition.y, stuntScoreShadowSmall2.localPosition.z);
			stuntScoreShadowSmall3.localPosition = new Vector3(stuntScoreShadowSmall3.localPosition.x, 0.012f * hRatio, stuntScoreShadowSmall3.localPosition.z);
		}
	
		//Total score texts
		totalScore.GetComponent<TextMesh>().text = "Score: " + targetScript.score.ToString("n0");
		// For boost types 1 and 3 with a chain above zero, the chain multiplier is appended after
		// an " x ".
		tempScore.GetComponent<TextMesh>().text = "Stunt: " + targetScript.tempScore.ToString("n0") + ((targetScript.boostType == 1 || targetScript.boostType == 3) && targetScript.boostChain > 0 ? " x " + targetScript.boostChain.ToString("n0") : string.Empty);

		// Total and stunt score shadows get the same text copy and offsets as the stunt text.
		if(totalScoreShadow0 && totalScoreShadow1 && totalScoreShadow2 && totalScoreShadow3){
			totalScoreShadow0.GetComponent<TextMesh>().text = totalScore.GetComponent<TextMesh>().text;
			totalScoreShadow1.GetComponent<TextMesh>().text = totalScore.GetComponent<TextMesh>().text;
			totalScoreShadow2.GetComponent<TextMesh>().text = totalScore.GetComponent<TextMesh>().text;
			totalScoreShadow3.GetComponent<TextMesh>().text = totalScore.GetComponent<TextMesh>().text;


			totalScoreShadow0.localPosition = new Vector3(0.012f * hRatio, totalScoreShadow0.localPosition.y, totalScoreShadow0.localPosition.z);
			totalScoreShadow1.localPosition = new Vector3(totalScoreShadow1.localPosition.x, -0.012f * hRatio, totalScoreShadow1.localPosition.z);
			totalScoreShadow2.localPosition = new Vector3(-0.012f * hRatio, totalScoreShadow2.localPosition.y, totalScoreShadow2.localPosition.z);
			totalScoreShadow3.localPosition = new Vector3(totalScoreShadow3.localPosition.x, 0.012f * hRatio, totalScoreShadow3.localPosition.z);
		}

		if(tempScoreShadow0 && tempScoreShadow1 && tempScoreShadow2 && tempScoreShadow3){
			tempScoreShadow0.GetComponent<TextMesh>().text = tempScore.GetComponent<TextMesh>().text;
			tempScoreShadow1.GetComponent<TextMesh>().text = tempScore.GetComponent<TextMesh>().text;
			tempScoreShadow2.GetComponent<TextMesh>().text = tempScore.GetComponent<TextMesh>().text;
			tempScoreShadow3.GetComponent<TextMesh>().text = tempScore.GetComponent<TextMesh>().text;


			tempScoreShadow0.localPosition = new Vector3(0.012f * hRatio, tempScoreShadow0.localPosition.y, tempScoreShadow0.localPosition.z);
			tempScoreShadow1.localPosition = new Vector3(tempScoreShadow1.localPosition.x, -0.012f * hRatio, tempScoreShadow1.localPosition.z);
			tempScoreShadow2.localPosition = new Vector3(-0.012f * hRatio, tempScoreShadow2.localPosition.y, tempScoreShadow2.localPosition.z);
			tempScoreShadow3.localPosition = new Vector3(tempScoreShadow3.localPosition.x, 0.012f * hRatio, tempScoreShadow3.localPosition.z);
		}

}

}
