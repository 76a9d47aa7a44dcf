// The start: plays the engine's part. It registers the scenes, loads Splash, steps frames, gives the
// touches and trigger contacts a player's driving would, and prints what the game shows.
using System;
using UnityEngine;

/// <summary>
/// The helpers look objects up by name each time they run, using the names Scenes gives them.
/// </summary>
public static class Program {

	static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	static string Text(string name) => Find<tk2dTextMesh>(name).text;
	static string Hud(string name) => Find<TextMesh>(name).text;
	/// <summary>
	/// Prefixes every printed line with the loaded scene and the game clock, padded to six
	/// characters with one decimal: 12.46 seconds prints as "  12.5".
	/// </summary>
	static void Say(string line) => Console.WriteLine($"[{Host.loadedLevel} {Time.time,6:0.0}s] {line}");
	/// <summary>
	/// A popup counts as shown once its local x is above -1000. Scenes parks all three popups at
	/// -2000, and DestinationFail shows its popup at 0, so a popup sliding in counts as shown once
	/// it passes -1000.
	/// </summary>
	static bool Shown(string popup) => GameObject.Find(popup).transform.localPosition.x > -1000;
	static string Popups() => $"start popup {(Shown("Mission Start Popup") ? "shown" : "hidden")}, success popup {(Shown("Mission Success Popup") ? "shown" : "hidden")}, fail popup {(Shown("Mission Failed Popup") ? "shown" : "hidden")}";

	public static void Main() {
		Scenes.Register();
		Host.LoadScene("Splash");
		Host.Step();
		Splash();
		while (Host.loadedLevel == "Splash") Host.Step();
		Say("the Loading scene opens after the splash screens");
		Host.Step(2);
		Menu();

		// The menu's play button is not among these scripts; the host opens the Game scene for it.
		Host.LoadScene("Game");
		Host.Step();
		Drive();
		Deliveries();
		Traffic();

		Find<ControlScript>("_ControlScript").PauseGame();
		Say($"paused: timeScale {Time.timeScale}, pause popup at x {GameObject.Find("Pause Popup").transform.localPosition.x}");
		Find<ControlScript>("_ControlScript").PauseGame();
		// SendMessage calls every method named LoadGame on the components of _ControlScript, so
		// the call is resolved by name at run time.
		GameObject.Find("_ControlScript").SendMessage("LoadGame");
		Host.Step(3);
		// TotalScore is the coin balance that MainMenuManager spends from.
		Say($"back from the game; coins saved: {CryptoPlayerPrefs.GetInt("TotalScore")}");
	}

	/// <summary>
	/// Scenes builds exactly two splash screens, so only indexes 0 and 1 are read; the same two
	/// renderers are printed before and after Host.Seconds(3.05f).
	/// </summary>
	static void Splash() {
		var screens = Find<Splash>("Splash").splashScreens;
		Say($"splash: {screens[0].name} {(screens[0].renderer.enabled ? "shown" : "hidden")}, {screens[1].name} {(screens[1].renderer.enabled ? "shown" : "hidden")}");
		Host.Seconds(3.05f);
		Say($"splash: {screens[0].name} {(screens[0].renderer.enabled ? "shown" : "hidden")}, {screens[1].name} {(screens[1].renderer.enabled ? "shown" : "hidden")}");
	}

	static void Menu() {
		Host.Step();
		GameObject button = GameObject.Find("CarBuyButton");
		// Scenes sets selectedCar to 1 and carPrices[1] to 500, and MainMenuManager's Start passes
		// that 500 to ShowBuyButton.
		Say($"buy button at x {button.transform.position.x}, price {Text("Price")}, coins: {CryptoPlayerPrefs.GetInt("TotalScore")}");
		// A saved game that has earned 800 coins.
		CryptoPlayerPrefs.SetInt("TotalScore", 800);
		button.SendMessage("BuyPressButton");
		Say($"tap: \"Buy Now\" {(Find<MeshRenderer>("Buy Now").enabled ? "shown" : "hidden")}, price {(Find<MeshRenderer>("Price").enabled ? "shown" : "hidden")}");
		button.SendMessage("BuyPressButton");
		// If the tap reaches MainMenuManager.ApplyUpgrade, 800 coins against the 500 price leave
		// 300 and set PlayCar to 1; with fewer than 500 coins ApplyUpgrade changes nothing.
		Say($"second tap: coins left {CryptoPlayerPrefs.GetInt("TotalScore")}, car played {CryptoPlayerPrefs.GetInt("PlayCar")}, buy button at y {button.transform.localPosition.y}");
		// The scripted restaurant is unlocked in this saved game.
		CryptoPlayerPrefs.SetInt("StageLock0", 1);
	}

	static void Drive() {
		// Unity names an instantiated copy after its source plus "(Clone)", so this finds a copy
		// of the Car prefab from Scenes rather than the prefab itself.
		GameObject car = GameObject.Find("Car(Clone)");
		Say($"car spawned at {car.transform.position}; tutorial at y {GameObject.Find("Tutorial").transform.localPosition.y}, controls {(GameObject.Find("UI") ? "shown" : "hidden")}");
		Find<GameManager>("_GameManager").HideTutorial();
		UI.Touch("Gass.png", true);
		Host.Seconds(2);
		// VehicleParent shifts as 1 plus forward speed divided by forceMaxSpeed/gears, which is
		// 60/5 = 12, clamped to 1 to 5: a forward speed of 30 per second gives gear 3.
		Say($"gas held 2 s: speed {Hud("Speedometer")} km/h, gear {Hud("Gear")}, rpm meter cutoff {GameObject.Find("Rpm Meter").GetComponent<Renderer>().material.GetFloat("_Cutoff"):0.00}");
		float heading = car.transform.eulerAngles.y;
		UI.Touch("Left.png", true);
		Host.Seconds(1);
		UI.Touch("Left.png", false);
		// Only wheels ahead of the car's centre in norm's frame steer, up to maxSteer of 30
		// degrees; in the Scenes car those are the two at z 1.3.
		Say($"left held 1 s: heading from {heading:0} to {car.transform.eulerAngles.y:0} degrees");
		UI.Touch("Turbo empty.png", true);
		Host.Seconds(1);
		// While boosting, VehicleParent burns boostBurnRate × 0.05 of the boost per second, 5 ×
		// 0.05 = 0.25, so a full boost of 1 falls to about 0.75 after one second, and the
		// forceMaxSpeed cap is skipped meanwhile.
		Say($"nitrous held 1 s: speed {Hud("Speedometer")} km/h, boost bar {((UIProgressBar)UI.Find("Turbo full.png")).value:0.00}");
		UI.Touch("Turbo empty.png", false);
		UI.Touch("Gass.png", false);
		UI.Touch("Breack.png", true);
		Host.Seconds(1);
		UI.Touch("Breack.png", false);
		// Braking input slows the car while forward speed is at least 0.5; below that,
		// VehicleParent turns the same input into reverse drive at half of maxDrive, and a forward
		// speed under -0.5 reads as gear -1.
		Say($"braked: speed {Hud("Speedometer")} km/h, gear {Hud("Gear")}; {Hud("Total Score")}");
		UI.Touch("Right.png", true);
		UI.Touch("EBreack.png", true);
		Host.Seconds(1.5f);
		UI.Touch("EBreack.png", false);
		UI.Touch("Right.png", false);
		// Only the rear wheels have ebrake set. Holding the handbrake locks them with 200 × brake
		// torque and cuts their sideways stiffness to a quarter. A sideways speed above 3 while
		// grounded counts as a drift, worth 10 stunt points per unit driven.
		Say($"right with the handbrake 1.5 s: stunt \"{Hud("Stunt")}\"");
	}

	static void Enter(string trigger) {
		// Passes the named trigger object and the spawned car's collider to Host.Trigger, then
		// steps one frame before the caller reads anything.
		Host.Trigger(GameObject.Find(trigger), GameObject.Find("Car(Clone)").GetComponent<Collider>());
		Host.Step();
	}

	static void Deliveries() {
		GameManager gm = Find<GameManager>("_GameManager");
		// Shawerma is the point given missions in Scenes: mission 1 lasts 10 seconds, pays 40 and
		// leads to Destination 0, which is entered next.
		Enter("StartPoint Shawerma");
		StartPointDetails popup = Find<StartPointDetails>("Mission Start Popup");
		Say($"scripted pick-up: restaurant sprite {popup.restaurantNames.spriteNames[popup.restaurantNames.spriteId]}, mission {Text("Mission No")}, reward {Text("Mission Reward")}, timer {Text("Time Display")}, sound {Find<AudioSource>("AwadSounds").clip.name}");
		Host.Seconds(1);
		Say($"popup sliding at x {popup.transform.localPosition.x:0.00}, buttons {(popup.buttonColliders[0].enabled ? "on" : "off")}; arrow goal {gm.objectiveFinder.Goal.name}");
		Host.Seconds(2.5f);
		Say($"after 3 s: {Popups()}; timer {Text("Time Display")}");
		Enter("Destination 0");
		// DestinationDetails shows the total as reward plus seconds left: a 40 reward with 6
		// seconds left reads 40, 6 and 46.
		Say($"delivered: {Popups()}; reward {Text("Reward Amount")}, time bonus {Text("Time Bonus")}, total {Text("Total")}; Score {gm.Score.text}; sound {Find<AudioSource>("AwadSounds").clip.name}; shop stars {CryptoPlayerPrefs.GetInt("ShopStars0")}");
		gm.ContinuePlay();

		Enter("StartPoint Falafel");
		// Array.Find returns null when no goal point is active, and reading its name then throws,
		// so the pick-up must have lit one.
		string lit = Array.Find(gm.goalPoints, g => g.pointActive).name;
		Say($"random pick-up: {lit} lit, arrow goal {gm.objectiveFinder.Goal.name}, timer {Text("Time Display")}, banner {gm.missionStatus.spriteNames[gm.missionStatus.spriteId]}, sound {Find<AudioSource>("AwadSounds").clip.name}");
		Host.Seconds(1);
		Enter(lit);
		Say($"delivered: reward {Text("Reward Amount")}, time bonus {Text("Time Bonus")}; Score {gm.Score.text}");
		gm.ContinuePlay();

		Enter("StartPoint Falafel");
		Host.Seconds(1.05f);
		Say($"another order; the timer shows {Text("Time Display")}");
		// Waits one second beyond gm.gameTimer.playTime before the popups are read.
		Host.Seconds(gm.gameTimer.playTime + 1);
		Say($"time ran out: {Popups()}; sound {Find<AudioSource>("AwadSounds").clip.name}; start points {(gm.startPoints[0].pointActive ? "back" : "hidden")}");
		gm.ContinuePlay();
		gm.ShowInterstital();
		Say($"interstitials shown: {gm.fyberManager.interstitialsShown}");
	}

	static void Traffic() {
		GameObject ai = GameObject.Find("AI Car");
		// The AI car starts at z 20 and the trigger sits at z 30. TrafficManager moves each car it
		// holds along its forward at 10 per second, so if the trigger assigns it, one second moves
		// it about 10.
		Host.Trigger(GameObject.Find("Traffic Trigger"), ai.GetComponent<Collider>());
		Host.Seconds(1);
		Say($"AI car in traffic, from z 20: now at {ai.transform.position}");
		// If this exit call leads to TrafficManager.UnassignCar, the car's instance id is dropped
		// and Update no longer moves it.
		Host.Trigger(GameObject.Find("Traffic Trigger"), ai.GetComponent<Collider>(), false);
		Host.Seconds(1);
		Say($"AI car let go: still at {ai.transform.position}");
	}
}
