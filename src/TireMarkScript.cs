/*
 * Fades out and removes a tire mark mesh. Once done is set, timer counts down from
 * ControlScript.tireMarkTime, then vertex alphas drop every frame and the object is destroyed when
 * all of them reach zero.
 */
using UnityEngine;
using System.Collections;

public class TireMarkScript : MonoBehaviour {
	float timer;
	float alph = 1f;
	Color[] col;

	private float delta;

	public bool isSmooth;
	public Texture2D smoothTexture;
	public Material rimMaterial;

	[System.NonSerialized]
	public bool done;

	MeshFilter colMesh;
	void Awake(){
		timer = ControlScript.tireMarkTime;
		colMesh = GetComponent<MeshFilter>();
	}

	void Start () {
		if(isSmooth){
			renderer.material.mainTexture = smoothTexture;
		}
	}

	void Update () {
		delta = ControlScript.delta;
		//fade away
		if(done){
			timer -= delta;
		}
		if(timer <= 0){
			alph = 0;
			col = colMesh.mesh.colors;
			for(int i = 0; i < col.Length; i ++){
				// Each alpha drops by at least 0.002 per frame, or by 0.001 * delta when that is
				// larger; alph keeps the highest remaining alpha, so removal waits for the last
				// vertex.
				col[i].a -= Mathf.Max(0.002f, 0.001f * delta);
				if(col[i].a > alph){
					alph = col[i].a;
				}
			}
			colMesh.mesh.colors = col;
		}
		//destroy object when alpha is reached
		if(alph <= 0 && done){
			StartCoroutine(RemoveObject());
		}
	}

	IEnumerator RemoveObject () {

		Destroy(gameObject);

		yield return 0;
	}
}
