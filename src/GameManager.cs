/*
 * Runs the delivery loop. A start point calls MissionStart, which turns off every start point,
 * lights one goal, points the objective arrow at it and starts a timer based on distance. The
 * goal's trigger then calls MissionDone, or MissionFailed or MissionCancel ends the mission
 * instead. Each ending turns the start points back on and swaps the two arrows. missionStarted and
 * specialMissionStarted record which kind of mission is running and decide what each ending does.
 * Rewards add up in totalRewarded and in the saved TotalScore and per-shop star counts.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {
	
	public ObjectiveFinder objectiveFinder;
	public ObjectiveFinder restaurantFinder;
	public GameObject goalPointsHolder;
	public DestinationPoint[] goalPoints;
	public StartPoint[] startPoints;
	/// <summary>
	/// On-screen spot for the active arrow, taken from objectiveFinder's scene position in Awake.
	/// The two finder arrows take turns there while the other one sits at hideArrowPosition.
	/// </summary>
	private Vector3 displayArrowPosition;
	public Vector3 hideArrowPosition = new Vector3(0, -2000, 0);
	public AwadSounds awadSounds;
	public Timer gameTimer;
	public int totalRewarded = 0;
	public int totalDeliveries = 0;
	/// <summary>
	/// Reward of the running mission. MissionDone adds gameTimer.playTime to it, banks the sum and
	/// sets it back to 0.
	/// </summary>
	public int tempReward = 0;
	public int deliveryTime = 15;
	public int minReward = 10;
	public int maxReward = 50;
	/// <summary>
	/// ShowInterstital shows an ad on every adRequest-th call, counted by totalAdDisplay, so this
	/// value must not be 0.
	/// </summary>
	public int adRequest = 30;
	public int adDisplay = 2;
	
	public tk2dTextMesh addedText;
	public tk2dTextMesh Score;
	/// <summary>
	/// Static fields outlive scene reloads, so Awake sets this back to false.
	/// </summary>
	public static bool gameOver = false;
	
	public bool missionStarted = false;
	public Transform timeDisplay;
	public tk2dSprite missionStatus;
	public tk2dTextMesh Reward;
	
	public Transform tutorial;
	public GameObject UIobj;

	public Transform missionStartPopup;
	public Transform missionSuccessPopup;
	public Transform missionFailedPopup;
	/// <summary>
	/// Start point of the current scripted mission; MissionDone sends it DoMission to advance that
	/// shop's progress.
	/// </summary>
	public Transform currentPoint;
	
	public StartPointDetails startPointDetails;
	public DestinationDetails destinationDetails;
	public DestinationFail destinationFail;
	/// <summary>
	/// Set by the scripted MissionStart overload and cleared by every ending; while it is set,
	/// MissionDone advances shop progress.
	/// </summary>
	public bool specialMissionStarted = false;

	public UI ui;
	public ControlScript controlScript;

	public int totalAdDisplay = 0;

	public FyberManager fyberManager;
	
	void Awake () {

		// The arrow spot is captured before objectiveFinder is hidden, so restaurantFinder can be
		// shown there while no mission runs.
		displayArrowPosition = objectiveFinder.transform.localPosition;
		MissionStartsStateChange(true);
		objectiveFinder.transform.localPosition = hideArrowPosition;
		
		if(restaurantFinder) {
			
			restaurantFinder.transform.localPosition = displayArrowPosition;
			
		}
		
		if(goalPointsHolder) {
			
			goalPoints = goalPointsHolder.GetComponentsInChildren<DestinationPoint>();
			
		}

		// Ids equal array positions because StartPoint passes destinationPointId to MissionStart,
		// which uses it as a goalPoints index. Without a holder, the array assigned in the
		// inspector is numbered instead.
		for(int i=0; i < goalPoints.Length; i++) {
			
			goalPoints[i].destinationPointId = i;
			
		}

		gameOver = false;
		DisplayTimerGUI(false);

		if(missionStartPopup) {
			
			startPointDetails = missionStartPopup.gameObject.GetComponent<StartPointDetails>();
			
		}
		
		if(missionSuccessPopup) {
			
			destinationDetails = missionSuccessPopup.gameObject.GetComponent<DestinationDetails>();
			
		}
		
		if(missionFailedPopup) {
			
			destinationFail = missionFailedPopup.gameObject.GetComponent<DestinationFail>();
			
		}

		// Prepares LeanTween with room for 20 tweens before StartPointDetails tweens its popup.
		LeanTween.init(20);

	}

	void Start() {
		
		if(!CryptoPlayerPrefs.HasKey("tutorial")) {
			
			ShowTutorial();
			
		}
		
		// One-time step guarded by the setStars key. Each start point's saved mission count is
		// added to its shop's star total (for example, ms 3 plus ShopStars 2 gives 5), and then
		// the key is written so later runs skip this. Every start point needs a Shop here.
		if(!CryptoPlayerPrefs.HasKey("setStars")) {
			
			foreach(StartPoint startPoint in startPoints) {
				
				CryptoPlayerPrefs.SetInt("ShopStars" + startPoint.shop.ShopId.ToString(), CryptoPlayerPrefs.GetInt("ShopStars" + startPoint.shop.ShopId.ToString(), 0) + CryptoPlayerPrefs.GetInt("ms" + startPoint.shop.missionShopId, 0));
				
			}
			
			CryptoPlayerPrefs.SetInt("setStars", 0);
			
		}
		
	}
	
	//Original ( assign by random )
	public void MissionStart(Transform startPoint) {
		
		if(goalPoints.Length > 0) {
			
			DisplayTimerGUI(true);
			MissionStartsStateChange(false);
			DestinationsStateChange(false);
			
			// The integer Random.Range excludes its upper bound, so any index from 0 to Length-1
			// can be chosen.
			int randomGoal = Random.Range(0, goalPoints.Length);
			goalPoints[randomGoal].ActivatePoint();
			objectiveFinder.Goal = goalPoints[randomGoal].transform;
			objectiveFinder.transform.localPosition = displayArrowPosition;
			restaurantFinder.transform.localPosition = hideArrowPosition;
			
			Vector3 onGoal = goalPoints[randomGoal].transform.position - startPoint.position;
			// Time is 6% of the straight-line distance, rounded. A goal 250 units away gives 25 ×
			// 0.6 = 15; a goal 100 units away gives 6, which is raised to the minimum of 10.
			int missionTime = Mathf.RoundToInt((onGoal.magnitude/10)*0.6f);
			
			if(missionTime < 10) {
				
				missionTime = 10;
				
			}
			
			if(gameTimer != null) {
				
				gameTimer.playTime = missionTime;
				gameTimer.StartTimer();
				
			}

			StartCoroutine(DisplayMissionStatus(0));

			// The integer range excludes maxReward, so the defaults give a reward from 10 to 49.
			tempReward = Random.Range(minReward, maxReward);
			missionStarted = true;
			Reward.text = string.Empty;
			Reward.Commit();
		}
		
	}

	/// <summary>
	/// Scripted mission. pointId must be a valid goalPoints index, missionTime is added as a bonus
	/// to the distance time, and missionReward replaces the random reward; rSprite and mId only
	/// feed the start popup.
	/// </summary>
	public void MissionStart(Transform startPoint, int pointId, int missionTime = 10, int missionReward = 0, string rSprite = "", int mId = 0) {
		
		if(goalPoints.Length > 0) {
			
			currentPoint = startPoint;
			
			DisplayTimerGUI(true);
			MissionStartsStateChange(false);
			DestinationsStateChange(false);
			
			goalPoints[pointId].ActivatePoint();
			objectiveFinder.Goal = goalPoints[pointId].transform;
			objectiveFinder.transform.localPosition = displayArrowPosition;
			restaurantFinder.transform.localPosition = hideArrowPosition;
			
			Vector3 onGoal = goalPoints[pointId].transform.position - startPoint.position;
			int calculateMissionTime = Mathf.RoundToInt((onGoal.magnitude/10)*0.6f);
			
			// Example: a goal 100 units away gives 6, plus a missionTime of 10 makes 16. The floor
			// of 10 is applied only after the bonus is added.
			calculateMissionTime += missionTime;
			
			if(calculateMissionTime < 10) {
				
				calculateMissionTime = 10;
				
			}
			
			if(gameTimer != null) {
				
				gameTimer.playTime = calculateMissionTime;
				gameTimer.ShowTimer();
				gameTimer.StartTimer();
				
			}

			// Popup 1 is the start popup; ShowMissionPopup hides the other popups first.
			ShowMissionPopup(1);
			
			if(startPointDetails) {
				
				startPointDetails.DisplayMissionDetails(rSprite, mId, missionReward);
				
			}
			
			tempReward = missionReward;
			missionStarted = true;
			specialMissionStarted = true;
			Reward.text = string.Empty;
			Reward.Commit();
			
		}
		
	}
	
	private IEnumerator MissionTime(int missionTime) {
		
		if(addedText != null) {
			
			addedText.text = string.Empty;
			addedText.Commit();
			addedText.text = "+" + missionTime.ToString();
			addedText.Commit();
			yield return new WaitForSeconds(0.5f);
			addedText.text = string.Empty;
			addedText.Commit();
			
		} else {
			
			yield return 0;
			
		}
		
	}
	
	/// <summary>
	/// It does not check missionStarted, so it ends whichever mission is running.
	/// </summary>
	public void MissionDone() {
		
		DisplayTimerGUI(false);
		objectiveFinder.Goal = null;
		MissionStartsStateChange(true);
		DestinationsStateChange(false);
		objectiveFinder.transform.localPosition = hideArrowPosition;
		restaurantFinder.transform.localPosition = displayArrowPosition;
		
		if(gameTimer != null) {
			
			gameTimer.StopTimer();
			
		}
		
		// The scripted branch also advances the start point's mission counter through SendMessage,
		// which needs currentPoint set by the scripted MissionStart.
		if(specialMissionStarted) {
			
			missionStarted = false;
			specialMissionStarted = false;
			
			currentPoint.SendMessage("DoMission");
			
			if(destinationDetails) {
				
				destinationDetails.MissionSuccessDetails(tempReward, gameTimer.playTime, true);
				
			}
			
			// The payout is the reward plus gameTimer.playTime on arrival: a reward of 30 with a
			// playTime of 7 banks 37.
			tempReward += gameTimer.playTime;

			ShowMissionPopup(2);
			
		} else {
			
			if(destinationDetails) {
				
				destinationDetails.MissionSuccessDetails(tempReward, gameTimer.playTime, false);
				
			}
			
			tempReward += gameTimer.playTime;
			
			ShowMissionPopup(2);
			missionStarted = false;
			
		}
		
		totalDeliveries ++;

		// ScoreUpdate saves at once, because a started coroutine runs up to its first yield. It
		// must run before tempReward is cleared.
		StartCoroutine(ScoreUpdate(tempReward));
		
		totalRewarded += tempReward;
		tempReward = 0;
		
		if(Score) {
			
			Score.text = totalRewarded.ToString();
			Score.Commit();
			
		}
		
		if(awadSounds) {
			
			awadSounds.PlayAwadSound(AwadSounds.AwadStates.Success);
			
		}

	}

	IEnumerator ScoreUpdate(int score){

		CryptoPlayerPrefs.SetInt("TotalScore" ,CryptoPlayerPrefs.GetInt("TotalScore") + score);
		yield return null;

	}
	
	public void MissionFailed() {
		
		// Ignored when no mission is running, so repeated calls do nothing; both branches below
		// end with the fail popup.
		if(missionStarted) {
			
			DisplayTimerGUI(false);
			objectiveFinder.Goal = null;
			MissionStartsStateChange(true);
			DestinationsStateChange(false);
			objectiveFinder.transform.localPosition = hideArrowPosition;
			restaurantFinder.transform.localPosition = displayArrowPosition;
			
			if(specialMissionStarted) {
				
				missionStarted = false;
				specialMissionStarted = false;
				
				
				ShowMissionPopup(3);
				
			} else {
				
				missionStarted = false;
				
				ShowMissionPopup(3);
				
			}
			
			if(awadSounds) {
				
				awadSounds.PlayAwadSound(AwadSounds.AwadStates.Fail);
				
			}
			
			Reward.text = string.Empty;
			Reward.Commit();
		}
		
	}
	
	public void ContinuePlay() {
		
		StartCoroutine(HidePopUp(0.0f));
		
		startPointDetails.StopAnimation();
		
		ShowControls();
		
		if(controlScript) {
			
			controlScript.StartCar();
			
		}
		
	}
	
	public void MissionPlay () {
		
		gameTimer.StartTimer();
		
		ContinuePlay();
		
	}
	
	/// <summary>
	/// Ends the mission with no reward, popup or sound, clears both flags and reactivates all start
	/// points before play resumes.
	/// </summary>
	public void MissionCancel() {
		
		missionStarted = false;
		DisplayTimerGUI(false);
		objectiveFinder.Goal = null;
		MissionStartsStateChange(true);
		DestinationsStateChange(false);
		objectiveFinder.transform.localPosition = hideArrowPosition;
		restaurantFinder.transform.localPosition = displayArrowPosition;
		
		if(gameTimer != null) {
			
			gameTimer.StopTimer();
			
		}
		
		missionStarted = false;
		specialMissionStarted = false;

		ContinuePlay();
		
	}
	
	/// <summary>
	/// Switches every goal on or off together; MissionStart calls this with false before lighting
	/// the single chosen goal.
	/// </summary>
	public void DestinationsStateChange(bool pointState = false) {
		
		if(goalPoints.Length > 0) {
			
			foreach(DestinationPoint point in goalPoints) {
				
				if(pointState) {
					
					point.ActivatePoint();
					
				} else {
					
					point.DeactivatePoint();
					
				}
				
			}
			
		}
		
	}
	
	public void MissionStartsStateChange(bool pointState = false) {
		
		// Start points are off while a mission runs, so their triggers cannot start a second
		// mission during a delivery.
		if(startPoints.Length > 0) {
			
			foreach(StartPoint point in startPoints) {
				
				if(pointState) {
					
					point.ActivatePoint();
					
				} else {
					
					point.DeactivatePoint();
				}
				
			}
			
		}
		
	}
	
	/// <summary>
	/// Status 0, 1 or 2 shows the Start, Success or Fail sprite at y 1. After 3 seconds the sprite
	/// is parked at y -1000; any other value just waits and then hides it.
	/// </summary>
	private IEnumerator DisplayMissionStatus (int status = 0) {
		
		switch(status) {
			
		case 0:
			
			if(missionStatus) {
				
				missionStatus.transform.localPosition = new Vector3(0f, 1f, 0f);
				missionStatus.SetSprite(missionStatus.GetSpriteIdByName("Mission Start"));
				
			}
			
		break;
			
		case 1:
			
			if(missionStatus) {
				
				missionStatus.transform.localPosition = new Vector3(0f, 1f, 0f);
				missionStatus.SetSprite(missionStatus.GetSpriteIdByName("Mission Success"));
				
			}
			
		break;
			
		case 2:
			
			if(missionStatus) {

				missionStatus.transform.localPosition = new Vector3(0f, 1f, 0f);
				missionStatus.SetSprite(missionStatus.GetSpriteIdByName("Mission Fail"));
				
			}
			
		break;
			
		}

		yield return new WaitForSeconds(3f);
		
		if(missionStatus) {
			
			missionStatus.transform.localPosition = new Vector3(0f, -1000f, 0f);
			
		}
		
	}
	
	/// <summary>
	/// Shows or hides the timer by moving it on-screen or 1000 units below, so its object stays
	/// active.
	/// </summary>
	public void DisplayTimerGUI(bool shown = false) {
		
		if(shown) {
			
			if(timeDisplay) {
				
				timeDisplay.localPosition = new Vector3(-0.6f, -0.45f, 0f);
				
			}
			
			
		} else {
			
			if(timeDisplay) {
				
				timeDisplay.localPosition = new Vector3(0f, -1000f, 0f);
				
			}
			
		}
		
	}
	
	public void HideControls() {
		
		if(ui) {
			
			ui.gameObject.SetActive(false);
			
		}
		
	}
	
	public void ShowControls() {
		
		if(ui) {
			
			ui.gameObject.SetActive(true);
			
		}
		
	}
	
	/// <summary>
	/// Hides all three popups, then animates 1 for start, 2 for success or 3 for fail; any other
	/// value only hides them. All three detail components must be present.
	/// </summary>
	public void ShowMissionPopup (int mPopup = 0) {
		
		startPointDetails.StopAnimation();
		destinationDetails.StopAnimation();
		destinationFail.StopAnimation();

		
		switch(mPopup) {
			
		case 1:
			
			startPointDetails.DoAnimation();
			
		break;
			
		case 2:
			
			destinationDetails.DoAnimation();
			
		break;
			
		case 3:
			
			destinationFail.DoAnimation();
			
		break;
			
		default:
			
		break;
		}
		
	}
	
	private IEnumerator HidePopUp (float hideTime) {
		
		yield return new WaitForSeconds(hideTime);
		
		startPointDetails.StopAnimation();
		destinationDetails.StopAnimation();
		destinationFail.StopAnimation();

	}
	
	public void ShowTutorial() {
		
		if(tutorial) {
			
			tutorial.localPosition = new Vector3(0f, 0f, -10f);
			
			if(UIobj){
				
				UIobj.SetActive(false);
				
			}
			
			// The key is saved as soon as the tutorial is shown, so Start skips it on later runs.
			CryptoPlayerPrefs.SetInt("tutorial", 1);
			
		}
		
	}
	
	public void HideTutorial() {
		
		if(tutorial) {
			
			tutorial.localPosition = new Vector3(0f, 2000f, -10f);
			
			if(UIobj){
				
				UIobj.SetActive(true);
				
			}
			
		}
		
	}

	public IEnumerator RequestInterstital(){

		yield return null;

	}

	public void ShowInterstital(){

		// With adRequest at 30, an ad shows on calls 1, 31, 61 and so on, because the counter
		// starts at 0 and is checked before it is incremented.
		if(totalAdDisplay % adRequest == 0){

			if(fyberManager != null){

				fyberManager.ShowFyberInterstitial();

			}

			adDisplay ++;

		}

		totalAdDisplay ++;

	}

	public void SetShopsStars(int sid, int stars){
		
		// A missing key reads as 0. For example, shop 2 holding 3 stars has 4 after one star is
		// added.
		CryptoPlayerPrefs.SetInt("ShopStars" + sid.ToString(), CryptoPlayerPrefs.GetInt("ShopStars" + sid.ToString(), 0) + stars);
		
	}

}
