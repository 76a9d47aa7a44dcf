/*
 * When the player touches this active point, it starts the shop's next scripted mission or a
 * random one through GameManager, then plays the shop's sound. Progress is a count under the key
 * "ms" plus missionShopId. Awake copies it from CryptoPlayerPrefs into PlayerPrefs, play reads and
 * raises the PlayerPrefs copy, and OnDisable writes it back.
 */
using UnityEngine;

public class StartPoint : MonoBehaviour {
	
	public GameManager gameManager;
	public bool pointActive = false;
	public Renderer[] objRenderers;
	public Shop shop;
	public int missionShopId = 0;
	
	public bool playSpecialMission = false;
	/// <summary>
	/// Mission index used instead of the saved progress when playSpecialMission is set.
	/// </summary>
	public int specialMission;
	public ShopMission[] shopMissions;
	public string restaurantSpriteName = "Falafel (1)";
	
	
	
	void Awake () {
		
		gameManager = GameObject.Find("_GameManager").GetComponent<GameManager>();
		objRenderers = this.gameObject.GetComponentsInChildren<Renderer>();
		shop = this.GetComponent<Shop>();
		
		if(shop) {
			
			missionShopId = shop.missionShopId;
			
		}
		
		// Mirrors the saved count into PlayerPrefs, or creates it as 0 on the first run.
		if(CryptoPlayerPrefs.HasKey("ms" + missionShopId)) {
			
			PlayerPrefs.SetInt("ms" + missionShopId, CryptoPlayerPrefs.GetInt("ms" + missionShopId));
			
		} else {
			
			CryptoPlayerPrefs.SetInt("ms" + missionShopId, 0);
			
		}
		
	}
	
	void Start () {
		
		
		
	}
	
	void OnTriggerEnter(Collider other) {
		
		if(pointActive && other.collider.tag == "Player") {
			
			// A missionShopId of 0 or below, or an empty mission list, falls back to a random
			// mission.
			if(missionShopId > 0) {
				
				if(shopMissions.Length > 0) {
					
					int playerAt = 0;
					
					if(PlayerPrefs.HasKey("ms" + missionShopId)) {
						
						playerAt = PlayerPrefs.GetInt("ms" + missionShopId);
						
					} else {
						
						PlayerPrefs.SetInt("ms" + missionShopId, 0);
						
					}
					
					if(playSpecialMission) {
						
						playerAt = specialMission;
						
					}
					
					// Example: with 3 missions, a count of 1 starts shopMissions[1], shown as
					// mission 2. A count of 3 falls back to a random mission. A mission without a
					// destination starts nothing, but the sound still plays.
					if(playerAt < shopMissions.Length) {
						
						if(shopMissions[playerAt].missionDestination) {
							
							gameManager.MissionStart(this.gameObject.transform, shopMissions[playerAt].missionDestination.destinationPointId, 
													 shopMissions[playerAt].missionTime, shopMissions[playerAt].missionReward, restaurantSpriteName, 
													 playerAt + 1);
							
							
						}
						
					} else {
						
						gameManager.MissionStart(this.gameObject.transform);
						
						
					}	
					
				} else {
					
					gameManager.MissionStart(this.gameObject.transform);
					
				}
				
			} else {
				
				gameManager.MissionStart(this.gameObject.transform);
				
			}
			
			if(shop) {
				
				shop.AwadShopSoundsPlay();
				
			}
			
		}

		
		
	}
	
	void OnDisable() {
		
		// OnDisable also runs when the object is destroyed, so the count is saved back either way.
		CryptoPlayerPrefs.SetInt("ms" + missionShopId, PlayerPrefs.GetInt("ms" + missionShopId));
		
	}
	
	/// <summary>
	/// GameManager reaches this private method through SendMessage. It adds one to the count, so
	/// the next visit offers the next mission, and gives the shop one star; it needs a Shop
	/// component.
	/// </summary>
	private void DoMission() {
		
		PlayerPrefs.SetInt("ms" + missionShopId, PlayerPrefs.GetInt("ms" + missionShopId, 0) + 1);
		
		gameManager.SetShopsStars(shop.ShopId, 1);

	}
	
	public void ActivatePoint() {
		
		pointActive = true;
		ShowHideRenderers(true);
		
	}
	
	public void DeactivatePoint() {
		
		pointActive = false;
		ShowHideRenderers(false);
		
	}
	
	public void ShowHideRenderers(bool state = false) {
		
		foreach(Renderer renderer in objRenderers) {
			
			renderer.enabled = state;
			
		}
		
	}
	
	void OnDrawGizmos () {
		
		Gizmos.color = new Color(1f, 1f, 0.0f, 0.3f);
		Gizmos.DrawCube(transform.position, new Vector3(5f, 5f, 5f));
		
	}
	
}
