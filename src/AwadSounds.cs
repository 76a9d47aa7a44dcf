using UnityEngine;

/// <summary>
/// Plays the voice clip of a shop's dish at pick-up and of the mission's end.
/// </summary>
public class AwadSounds : MonoBehaviour {

	public enum AwadStates { Falafel, Shawerma, Burger, Pizza, Chinese, Success, Fail }

	public AudioSource awadSource;
	// One clip per state, in the order of AwadStates.
	public AudioClip[] awadClips;

	public void PlayAwadSound(AwadStates state) {

		awadSource.clip = awadClips[(int)state];
		awadSource.Play();

	}

}
