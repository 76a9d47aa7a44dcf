/*
 * Start-of-mission popup. DoAnimation slides the panel in from the left while the restaurant
 * sprite grows and fades in. The button colliders turn on once the panel is in view. About 3
 * seconds after the slide begins, StopAnimation moves everything off-screen. startAnimation and
 * hideStarted allow one slide and one pending hide per show.
 */
using UnityEngine;
using System.Collections;

public class StartPointDetails : MonoBehaviour {

	//Restaurant Details
	public tk2dSprite restaurantNames;
	
	//Mission Details
	public tk2dTextMesh missionNo;
	public tk2dTextMesh missionReward;
	
	private bool startAnimation = false;
	private bool hideStarted = false;
	
	public Collider[] buttonColliders;
	
	void Start () {
		
		// Caches every collider under the panel; they are switched off whenever the panel is
		// off-screen or still sliding in.
		buttonColliders = this.gameObject.GetComponentsInChildren<Collider>();

	}

	public void DisplayMissionDetails(string rName, int rNo, int rReward) {

		if(restaurantNames) {

			// The sprite is chosen by name from its collection, such as the start point's
			// restaurantSpriteName.
			restaurantNames.spriteId = restaurantNames.GetSpriteIdByName(rName);
		}

		if(missionNo) {
			
			missionNo.text = rNo.ToString();
			missionNo.Commit();
		}

		if(missionReward) {
			
			missionReward.text = rReward.ToString();
			missionReward.Commit();
		}
	}
	
	public void DoAnimation() {
		
		// A show that is already running is left alone. Otherwise the panel restarts from x -10,
		// with the sprite at alpha 0 and scale 0.2.
		if(!startAnimation) {
			
			DisableColliders();
			
			transform.localPosition = new Vector3(-10f, transform.localPosition.y, transform.localPosition.z);
			restaurantNames.transform.localPosition = new Vector3(0.0f, restaurantNames.transform.localPosition.y, restaurantNames.transform.localPosition.z);
			restaurantNames.color = new Color(restaurantNames.color.r, restaurantNames.color.g, restaurantNames.color.b, 0f);
			restaurantNames.scale = new Vector3(0.2f,0.2f,1f);			
			startAnimation = true;
			
			ShowRestaurantName();
			
		}
		
	}
	
	public void StopAnimation() {
		
		startAnimation = false;
		// A hide still waiting from an earlier show is cancelled, so it cannot hide the next one.
		StopAllCoroutines();
		hideStarted = false;
		transform.localPosition = new Vector3(-2000f, transform.localPosition.y, transform.localPosition.z);
		restaurantNames.transform.localPosition = new Vector3(-2000f, restaurantNames.transform.localPosition.y, restaurantNames.transform.localPosition.z);		
		DisableColliders();
		
	}
	
	private void ShowRestaurantName() {
		
		 // Over 1 second the scale bounces up to full size and the alpha rises linearly to 1, each
		 // value applied through the callbacks below.
		 LeanTween.value( this.gameObject, updateScaleSprite, restaurantNames.scale, new Vector3(1.0f, 1.0f, restaurantNames.scale.z), 1f).setEase(LeanTweenType.easeOutBounce);
		 LeanTween.value( this.gameObject, updateSpriteAlpha, restaurantNames.color.a, 1f, 1f).setEase(LeanTweenType.linear);
		
	}
	
	void updateScaleSprite( Vector3 val ){
		
		restaurantNames.scale = val;
		
	}
	
	void updateSpriteAlpha( float val ){
		
		restaurantNames.color = new Color(restaurantNames.color.r, restaurantNames.color.g, restaurantNames.color.b, val);
		
	}
	
	void Update () {
		
		if(startAnimation) {
			// Each frame closes 2.5 × deltaTime of the remaining gap to x 1.5, so the panel eases
			// in. At 50 fps that is 5% of the gap per frame.
			transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(1.5f, transform.localPosition.y, transform.localPosition.z), Time.deltaTime * 2.5f);
			
			// The buttons become clickable once the panel passes x 0.2, and stay so until
			// StopAnimation.
			if(transform.localPosition.x > 0.2f) {
				
				EnableColliders();
				
			}
			
			// One HidePopup per show; it calls StopAnimation 3 seconds after the slide began.
			if(transform.localPosition.x < 1.5f && !hideStarted) {
				
				hideStarted = true;
				StartCoroutine(HidePopup());
				
			}	
		}
		
	}
	
	private IEnumerator HidePopup() {
		
		yield return new WaitForSeconds(3.0f);
		
		StopAnimation();
		
	}
	
	private void EnableColliders() {
		foreach(Collider collider in buttonColliders) {
			collider.enabled = true;
		}
	}
	
	private void DisableColliders() {
		
		foreach(Collider collider in buttonColliders) {
			collider.enabled = false;
		}
	}
	
}
