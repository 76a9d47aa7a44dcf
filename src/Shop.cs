/*
 * Decides in Awake whether a shop is open, and plays a sound for it. A shop with an id of 0 or
 * more is shown only when a StageLock key for its id is saved; negative ids skip the check.
 */
using UnityEngine;

public class Shop : MonoBehaviour {
	
	public int ShopId = -1;
	private GameObject ShopObject;
	public bool locked = false;
	public AwadSounds awadSounds;
	
	public GameObject lockDisplay;
	public int missionShopId = 0;
	
	void Awake() {
		
		ShopObject = this.gameObject;
		
		if(ShopId > -1) {
			
			// Only the key's presence counts. Without it, the shop object is switched off and its
			// lock display is shown.
			if(CryptoPlayerPrefs.HasKey("StageLock" + ShopId.ToString())) {
				
				ShopObject.SetActive(true);
				locked = false;
				
				if(lockDisplay) {
					
					lockDisplay.SetActive(false);
					
				}
				
			} else {
				
				ShopObject.SetActive(false);
				locked = true;
				
				if(lockDisplay) {
					
					lockDisplay.SetActive(true);
					
				}
				
			}
			
		} else {
			
			if(lockDisplay) {
				
				lockDisplay.SetActive(false);
				
			}
			
		}
		
	}
	
	public void AwadShopSoundsPlay() {
		
		if(awadSounds) {
			
			// Ids from -1 to 3 each have a sound; any other id plays nothing.
			switch(ShopId) {
				
				case -1:
					awadSounds.PlayAwadSound(AwadSounds.AwadStates.Falafel);
				break;
				
				case 0:
					awadSounds.PlayAwadSound(AwadSounds.AwadStates.Shawerma);
				break;
				
				case 1:
					awadSounds.PlayAwadSound(AwadSounds.AwadStates.Burger);
				break;
				
				case 2:
					awadSounds.PlayAwadSound(AwadSounds.AwadStates.Pizza);
				break;
				
				case 3:
					awadSounds.PlayAwadSound(AwadSounds.AwadStates.Chinese);
				break;
				
				default:
				
				break;
			}
			
		}
		
	}
	
	
}



/// <summary>
/// Serializable so StartPoint's shopMissions array can be filled in the inspector. missionTime is a
/// bonus added to the distance time, and missionReward is the base payout.
/// </summary>
[System.Serializable]
public class ShopMission {
	
	public int missionId;
	public string missionDescription;
	public int missionTime;
	public int missionReward;
	public DestinationPoint missionDestination;
}
