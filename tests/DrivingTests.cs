/*
 * Drives the game scene through the Play, Host and UI test helpers and checks the car against the
 * simulated physics. It covers tuning from saved keys, touch and keyboard control, pausing and
 * restarting, crash rescue, the HUD, stunt scoring, wheel behaviour, skid marks and popped tyres.
 * Each test starts a scene with key/value pairs that later assertions read back through
 * CryptoPlayerPrefs. It then advances time with Host.Step or Host.Seconds and asserts on what the
 * scripts left behind. Several tests restart the scene midway, and references taken before a
 * restart then point at the destroyed car.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests {

	/// <summary>
	/// Picks the wheel colliders whose wheel's parent sits ahead of the car's origin along local z;
	/// the steering asserts treat these as the front pair.
	/// </summary>
	static WheelCollider[] FrontWheels() => Play.Vehicle.wheels.Where(w => w.transform.parent.localPosition.z > 0).Select(w => w.wheelCol).ToArray();

	[Fact]
	public void SavedCarSpawnsTunedWithCameraAndHudOnIt() {
		// With engine level 3, car 1 reaches maxDrive 65 and forceMaxSpeed 60; the next test shows
		// the caps these values stop at.
		Play.Start("Game", ("PlayCar", 1), ("CarId", 1), ("CarEngine1", 3));
		VehicleParent car = Play.Vehicle;
		Assert.Equal(35, Play.Find<ControlScript>("_ControlScript").carstats[1].maxEngine);
		Assert.Equal(65f, car.maxDrive);
		Assert.Equal(60f, car.forceMaxSpeed);
		Assert.Same(car.transform, Play.Find<CameraScript>("Main Camera").target);
		Assert.Same(car.transform, Play.Find<HUDScript>("HUD").target);
		// The car spawns exactly on one of the goal points' positions.
		Assert.Contains(Play.Manager.goalPoints, g => g.transform.position == car.transform.position);
		// Sound is not among the passed keys, yet it reads back as 1 after start, and the audio
		// listener is paused; the next test shows that Sound 0 leaves it unpaused.
		Assert.Equal(1, CryptoPlayerPrefs.GetInt("Sound"));
		Assert.True(AudioListener.pause);
		// After ten steps the main camera has settled 8 units from the car, checked to two
		// decimals.
		Host.Step(10);
		Camera cam = Play.Find<Camera>("Main Camera");
		Assert.Equal(8f, (cam.transform.position - car.transform.position).magnitude, 2);
	}

	[Fact]
	public void TuningStopsAtTheCapsAndCarFourStartsSlower() {
		// Level 20 on every stat is past each cap, so the car ends at drive 80, brake 2, top speed
		// 100 and boost burn 1.
		Play.Start("Game", ("PlayCar", 1), ("CarId", 1), ("CarEngine1", 20), ("CarSpeed1", 20), ("CarBrake1", 20), ("CarBoost1", 20));
		VehicleParent car = Play.Vehicle;
		Assert.Equal(80f, car.maxDrive);
		Assert.Equal(2f, car.brake);
		Assert.Equal(100f, car.forceMaxSpeed);
		Assert.Equal(1f, car.boostBurnRate);
		// Car 4 without tuning keys starts at a top speed of 40.
		Play.Start("Game", ("CarId", 4), ("Sound", 0));
		Assert.Equal(40f, Play.Vehicle.forceMaxSpeed);
		Assert.False(AudioListener.pause);
	}

	[Fact]
	public void TouchButtonsDriveBrakeSteerAndBoost() {
		// The tutorial key set to 1 skips the first-run tutorial, which otherwise hides the UI and
		// its touch buttons.
		Play.Start("Game", ("tutorial", 1));
		Play.Hold("Gass.png", 2);
		VehicleParent car = Play.Vehicle;
		float speed = car.forwardSpeed;
		Assert.True(speed > 5);
		Assert.True(int.Parse(Play.Hud("Speedometer")) > 0);
		Assert.True(int.Parse(Play.Hud("Gear")) >= 1);
		// 0.3 s of brake must take more than 1 off the forward speed reached after 2 s of gas.
		Play.Hold("Breack.png", 0.3f);
		Assert.True(car.forwardSpeed < speed - 1);

		// Steering turns the heading and the direction of travel that way.
		Vector3 right = car.transform.right;
		UI.Touch("Left.png", true);
		Host.Seconds(1);
		Assert.All(FrontWheels(), w => Assert.True(w.steerAngle < 0));
		// A dot product with the earlier right vector below -0.1 means the heading and travel have
		// swung left by more than about 6 degrees.
		Assert.True(Vector3.Dot(car.transform.forward, right) < -0.1f);
		Assert.True(Vector3.Dot(car.rigidbody.velocity.normalized, right) < -0.1f);
		UI.Touch("Left.png", false);
		// The right vector is taken again, so the right turn is measured from where the left turn
		// ended.
		right = car.transform.right;
		UI.Touch("Right.png", true);
		Host.Seconds(1);
		Assert.All(FrontWheels(), w => Assert.True(w.steerAngle > 0));
		Assert.True(Vector3.Dot(car.transform.forward, right) > 0.1f);
		Assert.True(Vector3.Dot(car.rigidbody.velocity.normalized, right) > 0.1f);
		UI.Touch("Right.png", false);
		// Plain steering at this speed must not count as a drift.
		Assert.False(car.drifting);

		Play.Start("Game", ("tutorial", 1));
		// Touching turbo before gas burns boost while driving.
		UI.Touch("Turbo empty.png", true);
		Play.Hold("Gass.png", 1);
		Assert.True(Play.Vehicle.boost < 1);
		Host.Step();
		// One step later, the turbo bar shows the same value as the car's boost.
		Assert.Equal(Play.Vehicle.boost, ((UIProgressBar)UI.Find("Turbo full.png")).value);
		// Two fresh starts compare one second of gas without and then with turbo; turbo must add
		// more than 1 to the forward speed.
		Play.Start("Game", ("tutorial", 1));
		Play.Hold("Gass.png", 1);
		float plain = Play.Vehicle.forwardSpeed;
		Play.Start("Game", ("tutorial", 1));
		UI.Touch("Turbo empty.png", true);
		Play.Hold("Gass.png", 1);
		Assert.True(Play.Vehicle.forwardSpeed > plain + 1);
	}

	[Fact]
	public void KeyboardDrivesWhenMobileIsOff() {
		// The scene is loaded and MobileOff is set before any step, so the controls come up
		// without the gas button.
		Play.Load("Game", ("tutorial", 1));
		Play.Find<ControlScript>("_ControlScript").MobileOff = true;
		Host.Step();
		Assert.Null(UI.Find("Gass.png"));
		// Accel, Horizontal -1 and Boost held for one second must give speed, burnt boost and a
		// left steer, as the touch buttons do.
		Host.SetAxis("Accel", 1);
		Host.SetAxis("Horizontal", -1);
		Host.SetButton("Boost", true);
		Host.Seconds(1);
		Assert.True(Play.Vehicle.forwardSpeed > 5);
		Assert.True(Play.Vehicle.boost < 1);
		Assert.All(FrontWheels(), w => Assert.True(w.steerAngle < 0));
		// Switching to the brake axis with boost released must drop the forward speed by more than
		// 1 within 0.3 s.
		Host.SetAxis("Accel", 0);
		Host.SetAxis("Brake", 1);
		Host.SetButton("Boost", false);
		float speed = Play.Vehicle.forwardSpeed;
		Host.Seconds(0.3f);
		Assert.True(Play.Vehicle.forwardSpeed < speed - 1);
	}

	[Fact]
	public void PauseRestartAndBackToTheMenu() {
		Play.Start("Game");
		ControlScript control = Play.Find<ControlScript>("_ControlScript");
		// PauseGame toggles. The first call freezes time and slides the popup to x 0; the second
		// restores time scale 1 and parks the popup at -1000.
		control.PauseGame();
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, control.PausePopup.localPosition.x);
		control.PauseGame();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(-1000f, control.PausePopup.localPosition.x);

		// Restart is pressed while paused, one step down and one up. The reload leaves the old car
		// destroyed, which Unity's object test reads as false, and time running again.
		control.PauseGame();
		GameObject before = Play.Car;
		Host.SetButton("Restart", true);
		Host.Step();
		Host.SetButton("Restart", false);
		Host.Step();
		Assert.Equal("Game", Host.loadedLevel);
		Assert.False(before);
		Assert.Equal(1f, Time.timeScale);

		// LoadGame reaches the main menu within three steps.
		GameObject.Find("_ControlScript").SendMessage("LoadGame");
		Host.Step(3);
		Assert.Equal("Main Menu", Host.loadedLevel);
	}

	[Fact]
	public void CrashedCarGetsItsResetButtonAndIsRescued() {
		Play.Start("Game");
		ControlScript control = Play.Find<ControlScript>("_ControlScript");
		GameObject car = Play.Car;
		// Upside down, the car counts as crashing by 6.5 s, but its reset button only appears
		// between 6.5 and 7.2 s.
		car.transform.rotation = Quaternion.Euler(0, 0, 180);
		Host.Seconds(6.5f);
		Assert.True(Play.Vehicle.crashing);
		Assert.False(control.resetCarSpr.activeSelf);
		Host.Seconds(0.7f);
		Assert.True(control.resetCarSpr.activeSelf);

		float y = car.transform.position.y;
		// ResetCar raises the car 3 units and stands it upright; two steps later the button is
		// hidden again.
		control.ResetCar();
		Assert.Equal(y + 3, car.transform.position.y, 3);
		Assert.Equal(Vector3.up, car.transform.up);
		Host.Step(2);
		Assert.False(control.resetCarSpr.activeSelf);

		// Dropping the car below fallLimit sends it to spawnPointSet on the next step.
		car.transform.position = new Vector3(0, control.fallLimit - 1, 0);
		Host.Step();
		Assert.Equal(control.spawnPointSet, car.transform.position);
	}

	[Fact]
	public void HudShowsSpeedGearMetersAndScalesWithTheSlider() {
		Play.Load("Game", ("tutorial", 1));
		// Imperial units make the speedometer show forward speed times 2.237, metres per second to
		// miles per hour: 10 gives 22.
		Play.Find<ControlScript>("_ControlScript").useMetricUnits = false;
		Host.Step();
		Play.Hold("Gass.png", 1.5f);
		VehicleParent car = Play.Vehicle;
		Assert.Equal(Mathf.Round(car.forwardSpeed * 2.237f).ToString(), Play.Hud("Speedometer"));
		Assert.Equal(Play.Hud("Speedometer"), Play.Hud("Speedometer Shadow"));
		Assert.Equal(car.gear.ToString(), Play.Hud("Gear"));
		// No stunt has landed yet, so the chain reads x0 and both score labels read 0.
		Assert.Equal("x0", Play.Hud("Chain"));
		Assert.Equal("Score: 0", Play.Hud("Total Score"));
		Assert.Equal("Score: 0", Play.Hud("Total Score Shadow 2"));
		Assert.StartsWith("Stunt: ", Play.Hud("Temp Score"));
		// The RPM meter is drawn through its material's _Cutoff, which is below 1 while
		// accelerating.
		Assert.True(Play.Find<Renderer>("Rpm Meter").material.GetFloat("_Cutoff") < 1);

		Camera hudCam = Play.Find<Camera>("HUD Camera");
		// A slider value of 5 gives a HUD camera size of 5, but 12 stops at 7.
		Host.MoveSlider(5);
		Host.Step();
		Assert.Equal(5f, hudCam.orthographicSize);
		Host.MoveSlider(12);
		Host.Step();
		Assert.Equal(7f, hudCam.orthographicSize);
	}

	[Fact]
	public void HudNamesJumpsDriftsAndCrashes() {
		Play.Start("Game", ("tutorial", 1));
		Rigidbody body = Play.Car.rigidbody;
		Host.Seconds(1.5f);
		// The settle at spawn is no jump.
		Assert.Equal("Jump: 0 m", Play.Hud("Stunt"));
		Play.Hold("Gass.png", 2.5f);
		// A handbrake turn after 2.5 s of gas names a drift in whole metres.
		Play.HandbrakeTurn(1.5f);
		Assert.Matches(@"^Drift: \d+ m$", Play.Hud("Stunt"));
		Assert.True(Play.Vehicle.driftDist > 1);

		// Launching the car forward and up names a jump, while the smaller label keeps the drift
		// that came just before it.
		body.velocity = Play.Car.transform.forward * 10 + Vector3.up * 10;
		Host.Seconds(1);
		Assert.Matches(@"^Jump: \d+ m$", Play.Hud("Stunt"));
		Assert.StartsWith("Drift: ", Play.Hud("Stunt Small"));
		// Flipping the car in the air makes the stunt label read Crashed within three seconds.
		Play.Car.transform.rotation = Quaternion.Euler(0, 0, 180);
		Host.Seconds(3);
		Assert.Equal("Crashed", Play.Hud("Stunt"));
	}

	[Fact]
	public void LandedStuntsPayScoreAndBoostAndCrashesLoseThem() {
		Play.Start("Game", ("tutorial", 1));
		VehicleParent car = Play.Vehicle;
		// Holding turbo with gas drains boost first, so the refill after the drift can be seen.
		UI.Touch("Gass.png", true);
		Play.Hold("Turbo empty.png", 1);
		UI.Touch("Gass.png", false);
		float drained = car.boost, score = car.score;
		int chain = car.boostChain;
		Play.HandbrakeTurn(1);
		Assert.True(car.drifting);
		Assert.True(car.tempScore > 0);
		// Two seconds after the handbrake turn the drift ends, raising the chain by one and paying
		// both score and boost.
		Host.Seconds(2);
		Assert.False(car.drifting);
		Assert.Equal(chain + 1, car.boostChain);
		Assert.True(car.score > score);
		Assert.True(car.boost > drained);
		Assert.Equal("x" + car.boostChain, Play.Hud("Chain"));

		// A crash in the air, from upward velocity and then a flip, resets the chain and the
		// unbanked stunt score within half a second.
		car.rigidbody.velocity = Vector3.up * 10;
		Host.Seconds(0.5f);
		car.transform.rotation = Quaternion.Euler(0, 0, 180);
		Host.Seconds(0.5f);
		Assert.Equal(0, car.boostChain);
		Assert.Equal(0f, car.tempScore);
	}

	[Fact]
	public void WheelsSteerSuspendAndSoundTheLanding() {
		Play.Start("Game", ("tutorial", 1));
		// wheels[0] is treated as a front wheel. Steering right turns its local yaw past 1 degree,
		// while the suspension keeps it at or below its rest height.
		CarWheelScript front = Play.Vehicle.wheels[0];
		UI.Touch("Right.png", true);
		Host.Seconds(1.5f);
		Assert.True(front.transform.localEulerAngles.y > 1);
		Assert.True(front.transform.localPosition.y <= 0);

		// Lifted 10 units, the wheel hangs at full droop, -suspensionDistance to one decimal, and
		// the landing plays the Tire Land clip.
		Play.Car.transform.position += Vector3.up * 10;
		Host.Seconds(0.5f);
		Assert.Equal(-front.wheelCol.suspensionDistance, front.transform.localPosition.y, 1);
		Host.Seconds(2);
		Assert.True(front.hitSnd.isPlaying);
		Assert.Equal("Tire Land", front.hitSnd.clip.name);
	}

	[Fact]
	public void SkidMarkGrowsDropsItsOldestQuadAndFades() {
		Play.Start("Game", ("tutorial", 1));
		// The test bounds the mark's triangle indices at six per unit of this length, 180 here,
		// which is two triangles per quad.
		ControlScript.tireMarkLength = 30;
		// E-brake plus gas makes the rear wheels skid and lay a TireMark clone, and wheels[2]
		// screeches.
		UI.Touch("EBreack.png", true);
		UI.Touch("Gass.png", true);
		Host.Seconds(0.5f);
		MeshFilter mark = GameObject.Find("TireMark(Clone)").GetComponent<MeshFilter>();
		int verts = mark.mesh.vertices.Length;
		Host.Seconds(0.5f);
		Assert.True(mark.mesh.vertices.Length > verts);
		Assert.True(Play.Vehicle.wheels[2].screech.isPlaying);

		Host.Seconds(4);
		int[] tris = mark.mesh.triangles;
		// After four more seconds the mesh has more than 60 vertices but no more than 180 indices,
		// so old quads were dropped; the highest index is the newest vertex.
		Assert.True(mark.mesh.vertices.Length > 60);
		Assert.Equal(0, tris.Length % 3);
		Assert.Equal(mark.mesh.vertices.Length - 1, tris.Max());
		Assert.True(tris.Length <= 6 * 30);

		// Releasing the controls ends the mark (done). It lasts until about tireMarkTime
		// milliseconds have passed and is destroyed within two more seconds.
		UI.Touch("EBreack.png", false);
		UI.Touch("Gass.png", false);
		Host.Seconds(0.5f);
		Assert.True(mark.GetComponent<TireMarkScript>().done);
		Host.Seconds(ControlScript.tireMarkTime / 1000f - 1);
		Assert.True(mark);
		Host.Seconds(2);
		Assert.False(mark);
	}

	[Fact]
	public void PoppedTyreRunsOnItsRimWithSparksUntilFixed() {
		Play.Start("Game", ("tutorial", 1));
		CarWheelScript rear = Play.Vehicle.wheels[2];
		CarWheelColScript colScript = rear.wheelCol.GetComponent<CarWheelColScript>();
		// The radius is recorded after one step; this is the value FixTire must restore.
		Host.Step();
		float radius = rear.wheelCol.radius;
		// PopTire shrinks the collider to poppedRadius, sets grip to 0.4 and hides the tyre.
		rear.SendMessage("PopTire");
		Assert.True(rear.popped);
		Assert.Equal(colScript.poppedRadius, rear.wheelCol.radius);
		Assert.Equal(0.4f, colScript.grip);
		Assert.False(rear.tire.gameObject.activeSelf);

		// Sliding sideways at 15 on the rim makes the sparks play, with their parent placed at
		// sparkPos.
		Play.Car.rigidbody.velocity = Play.Car.transform.right * 15;
		Host.Seconds(0.3f);
		Assert.True(rear.spark.isPlaying);
		Assert.Equal(rear.sparkPos, rear.spark.transform.parent.position);

		// FixTire restores the recorded radius, the initial grips and the tyre.
		rear.SendMessage("FixTire");
		Assert.False(rear.popped);
		Assert.Equal(radius, rear.wheelCol.radius);
		Assert.Equal(colScript.initialGrip, colScript.grip);
		Assert.Equal(colScript.initialSideGrip, colScript.sideGrip);
		Assert.True(rear.tire.gameObject.activeSelf);
	}
}
