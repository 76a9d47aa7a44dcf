/*
 * Wipes all CryptoPlayerPrefs data on Awake when doReset is set.
 */
using UnityEngine;

public class ResetValues : MonoBehaviour {

	public bool doReset = false;

	void Awake () {

		if(doReset){

			CryptoPlayerPrefs.DeleteAll();

		}

	
	}
	

}
