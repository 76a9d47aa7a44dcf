/*
 * Marks a delivery goal. It starts hidden and inactive. Once GameManager activates it, a collider
 * tagged Player entering its trigger completes the mission. Its active flag and the visibility of
 * its child renderers always change together.
 */
using UnityEngine;

public class DestinationPoint : MonoBehaviour {
	
	public GameManager gameManager;
	public bool pointActive = false;
	public Renderer[] objRenderers;
	public int destinationPointId;
	
	void Awake () {

		gameManager = GameObject.Find("_GameManager").GetComponent<GameManager>();
		objRenderers = this.gameObject.GetComponentsInChildren<Renderer>();
	
	}

	void Start () {
	
		DeactivatePoint();
		
	}
	
	void OnTriggerEnter(Collider other) {

		// An inactive point ignores the player, so driving through a goal that was not picked for
		// the current mission does nothing.
		if(pointActive && other.collider.tag == "Player") {
			
			gameManager.MissionDone();
			
		}
		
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

		Gizmos.color = new Color(1f, 0.0f, 1f, 0.3f);
		Gizmos.DrawCube(transform.position, new Vector3(5f, 5f, 5f));

	}
	
}
