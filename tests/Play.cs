using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene of the example's fresh, as a new player would, and reaches into it.</summary>
static class Play {

	/// <summary>A fresh start with the given saved prefs, the scene loaded and woken, Start not yet run.</summary>
	public static void Load(string scene, params (string key, int value)[] saved) {
		Host.Reset();
		ControlScript.accelAxisStatic = ControlScript.brakeAxisStatic = ControlScript.steerAxisStatic = ControlScript.ebrakeButtonStatic = 0;
		ControlScript.ebrakeStaticState = ControlScript.boostBtn = false;
		Loading.levelToLoad = string.Empty;
		foreach (var (key, value) in saved) PlayerPrefs.SetInt(key, value);
		Scenes.Register();
		Host.LoadScene(scene);
	}

	public static void Start(string scene, params (string key, int value)[] saved) {
		Load(scene, saved);
		Host.Step();
	}

	public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	public static GameObject Car => GameObject.Find("Car(Clone)");
	public static VehicleParent Vehicle => Car.GetComponent<VehicleParent>();
	public static GameManager Manager => Find<GameManager>("_GameManager");
	public static string Clip => Find<AudioSource>("AwadSounds").clip.name;
	public static string Hud(string name) => Find<TextMesh>(name).text;

	public static void Enter(string trigger, GameObject who = null) {
		Host.Trigger(GameObject.Find(trigger), (who ?? Car).GetComponent<Collider>());
		Host.Step();
	}

	public static void Hold(string button, float seconds) {
		UI.Touch(button, true);
		Host.Seconds(seconds);
		UI.Touch(button, false);
	}

	/// <summary>A handbrake turn: Right and EBrake held together.</summary>
	public static void HandbrakeTurn(float seconds) {
		UI.Touch("Right.png", true);
		Hold("EBreack.png", seconds);
		UI.Touch("Right.png", false);
	}
}
