// The game's four scenes, built in code from the real classes as the engine would load them from
// their scene files: the same objects, components and Inspector values, and the prefabs they use.
using UnityEngine;

/// <summary>
/// Program looks objects up by the names given here, so renaming an object here means renaming it
/// in Program's lookups too.
/// </summary>
public static class Scenes {

	/// <summary>Registers Splash, Loading, Main Menu and Game in build order.</summary>
	public static void Register() {
		// Registration order is the build order; the Loading scene is only an object carrying
		// Loading, built inline.
		Host.RegisterScene("Splash", BuildSplash);
		Host.RegisterScene("Loading", () => Obj("Loading").AddComponent<Loading>());
		Host.RegisterScene("Main Menu", BuildMainMenu);
		Host.RegisterScene("Game", BuildGame);
	}

	/// <summary>
	/// The parent is set before the local position, so x, y and z are offsets from the parent; with
	/// no parent they are world coordinates.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	/// <summary>
	/// Each object gets a MeshRenderer with its own new Material before T is added. Asking for
	/// MeshRenderer therefore returns that renderer through GetComponent instead of adding a second
	/// one, which the Buy Now and Price renderer lookups rely on.
	/// </summary>
	static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component {
		GameObject g = Obj(name, parent, x, y, z);
		g.AddComponent<MeshRenderer>().material = new Material();
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	/// <summary>
	/// Names are stored in order, so a sprite id indexes spriteNames; Program prints
	/// spriteNames[spriteId] for the restaurant and status sprites.
	/// </summary>
	static tk2dSprite Sprite(string name, Transform parent, float x, float y, params string[] spriteNames) {
		tk2dSprite s = Add<tk2dSprite>(name, parent, x, y);
		s.spriteNames = spriteNames;
		return s;
	}

	/// <summary>
	/// Start points, destinations, popup buttons and the traffic trigger all get their collider
	/// from here, marked as a trigger.
	/// </summary>
	static Collider Trigger(GameObject g) {
		Collider c = g.AddComponent<Collider>();
		c.isTrigger = true;
		return c;
	}

	/// <summary>
	/// The clip carries only a name, which is what Program prints to tell sounds apart.
	/// </summary>
	static AudioSource Sound(GameObject g, string clip) {
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = new AudioClip { name = clip };
		return a;
	}

	/// <summary>
	/// Exactly two screens are listed, the count that Program's Splash check indexes.
	/// </summary>
	static void BuildSplash() {
		Splash splash = Obj("Splash").AddComponent<Splash>();
		splash.splashScreens = new[] { Sprite("Studio Logo", null, 0, 0, "Studio Logo"), Sprite("Game Logo", null, 0, 0, "Game Logo") };
	}

	static void BuildMainMenu() {
		MainMenuManager manager = Obj("_MainMenuManager").AddComponent<MainMenuManager>();
		// Prices are indexed by car. With selectedCar 1 the menu opens on the 500 price, and
		// MainMenuManager.ApplyUpgrade charges and records that same index.
		manager.carPrices = new[] { 0, 500, 1000, 1500, 2000 };
		manager.selectedCar = 1;
		GameObject buy = Obj("CarBuyButton");
		CarBuyButton button = buy.AddComponent<CarBuyButton>();
		// The arrows sit at x -4 and 6, on either side of the buy button at the origin; lock,
		// coins, Buy Now and Price are the button's children.
		button.leftButton = Sprite("Left Arrow", null, -4, 0, "Arrow");
		button.rightButton = Sprite("Right Arrow", null, 6, 0, "Arrow");
		button.buttonLock = Add<MeshRenderer>("Lock", buy.transform);
		button.coins = Add<MeshRenderer>("Coins", buy.transform);
		button.buyNowText = Add<MeshRenderer>("Buy Now", buy.transform);
		button.price = Add<tk2dTextMesh>("Price", buy.transform);
		manager.carBuyButton = button;
		Obj("ExitGame").AddComponent<ExitGame>();
		Obj("ResetValues").AddComponent<ResetValues>();
	}

	static void BuildGame() {
		// Both prefabs are built before the objects that reference them.
		Obj("Ground").AddComponent<Collider>();
		Transform car = CarPrefab();
		Transform tireMark = TireMarkPrefab();

		// Restaurants: a plain shop, a scripted one opened by "StageLock0", and a locked pizzeria.
		StartPoint falafel = StartPointAt("Falafel", -1, 0, 0, 20, "Falafel (1)");
		// Shawerma is the only point given shop missions below. Falafel keeps shop id -1, and
		// Pizza gets a lock display raised 3 above its spot.
		StartPoint shawerma = StartPointAt("Shawerma", 0, 1, 60, -40, "Shawerma (1)");
		StartPoint pizza = StartPointAt("Pizza", 2, 0, -80, 50, "Pizza (1)");
		pizza.shop.lockDisplay = Obj("Pizza Lock", null, -80, 3, 50);

		GameObject holder = Obj("Destinations");
		DestinationPoint[] goals = new DestinationPoint[3];
		// Destination i sits at (xs[i], 1, zs[i]): 0 at z 100, 1 at x 150, 2 at (-100, -150).
		// Program enters them by their "Destination " + i names.
		float[] xs = { 0, 150, -100 }, zs = { 100, 0, -150 };
		for(int i = 0; i < 3; i++) {
			GameObject d = Obj("Destination " + i, holder.transform, xs[i], 1, zs[i]);
			Trigger(d);
			goals[i] = d.AddComponent<DestinationPoint>();
			Add<MeshRenderer>("Marker", d.transform);
		}
		// Mission 1 leads to goals[0] and mission 2 to goals[2], so neither Shawerma mission uses
		// Destination 1.
		shawerma.shopMissions = new[] {
			new ShopMission { missionId = 1, missionDescription = "Lunch for the office", missionTime = 10, missionReward = 40, missionDestination = goals[0] },
			new ShopMission { missionId = 2, missionDescription = "Dinner across town", missionTime = 15, missionReward = 60, missionDestination = goals[2] }
		};

		// Program's Drive checks only that an object with this name exists.
		GameObject ui = Obj("UI");
		ui.AddComponent<UI>();

		GameObject gmObj = Obj("_GameManager");
		GameManager gm = gmObj.AddComponent<GameManager>();
		// Timer sits on the GameManager's own object, and its text mesh starts at y -1000;
		// gm.timeDisplay is that same text mesh's transform.
		Timer timer = gmObj.AddComponent<Timer>();
		timer.timeDisplay = Add<tk2dTextMesh>("Time Display", null, 0, -1000);
		gm.gameTimer = timer;
		gm.timeDisplay = timer.timeDisplay.transform;
		gm.startPoints = new[] { falafel, shawerma, pizza };
		gm.goalPointsHolder = holder;
		// Both arrows hover 4 above the origin, and the restaurant arrow starts aimed at the
		// Falafel point.
		gm.objectiveFinder = Obj("Arrow", null, 0, 4, 0).AddComponent<ObjectiveFinder>();
		gm.restaurantFinder = Obj("Restaurant Arrow", null, 0, 4, 0).AddComponent<ObjectiveFinder>();
		gm.restaurantFinder.Goal = falafel.transform;
		gm.Score = Add<tk2dTextMesh>("Score", null, 0.9f, 0.9f);
		gm.Reward = Add<tk2dTextMesh>("Reward", null, 0.9f, 0.8f);
		gm.addedText = Add<tk2dTextMesh>("Added Time", null, 0.5f, 0.8f);
		// Names go in start, success, fail order, so ids 0, 1 and 2 map to them.
		gm.missionStatus = Sprite("Mission Status", null, 0, -1000, "Mission Start", "Mission Success", "Mission Fail");
		// The tutorial starts at y 2000, the value Program prints before HideTutorial.
		gm.tutorial = Obj("Tutorial", null, 0, 2000, -10).transform;
		gm.UIobj = ui;
		gm.ui = ui.GetComponent<UI>();
		gm.fyberManager = Obj("FyberManager").AddComponent<FyberManager>();
		// One AwadSounds object is shared by all three shops through Shop.awadSounds.
		gm.awadSounds = AwadSoundsObj(falafel, shawerma, pizza);

		// All three popups start at x -2000, below the -1000 line that Program treats as shown;
		// DestinationFail and DestinationDetails move theirs to 0 and back to -2000.
		GameObject start = Obj("Mission Start Popup", null, -2000, 0, 0);
		StartPointDetails startDetails = start.AddComponent<StartPointDetails>();
		// The names follow the falafel, shawerma, pizza order and match the restaurantSpriteName
		// that each StartPointAt call sets.
		startDetails.restaurantNames = Sprite("Restaurant", start.transform, -2000, 0, "Falafel (1)", "Shawerma (1)", "Pizza (1)");
		startDetails.missionNo = Add<tk2dTextMesh>("Mission No", start.transform);
		startDetails.missionReward = Add<tk2dTextMesh>("Mission Reward", start.transform);
		Trigger(Obj("Play Button", start.transform));
		Trigger(Obj("Cancel Button", start.transform));
		gm.missionStartPopup = start.transform;

		GameObject success = Obj("Mission Success Popup", null, -2000, 0, 0);
		DestinationDetails details = success.AddComponent<DestinationDetails>();
		details.rewardText = Add<tk2dTextMesh>("Reward Amount", success.transform);
		details.timeBonusText = Add<tk2dTextMesh>("Time Bonus", success.transform);
		details.totalText = Add<tk2dTextMesh>("Total", success.transform);
		gm.missionSuccessPopup = success.transform;
		gm.missionFailedPopup = Obj("Mission Failed Popup", null, -2000, 0, 0).AddComponent<DestinationFail>().transform;

		Camera mainCam = Obj("Main Camera").AddComponent<Camera>();
		mainCam.tag = "MainCamera";
		mainCam.gameObject.AddComponent<CameraScript>();

		GameObject control = Obj("_ControlScript");
		ControlScript cs = control.AddComponent<ControlScript>();
		// All five vehicle slots hold the same prefab, one per entry of the menu's five carPrices.
		// The carstats give maxEngine as 30 + 5i, from 30 for car 0 up to 50 for car 4.
		cs.vehicles = new[] { car.gameObject, car.gameObject, car.gameObject, car.gameObject, car.gameObject };
		cs.carstats = new CarStats[5];
		for(int i = 0; i < 5; i++) {
			cs.carstats[i] = new CarStats { carId = i, maxEngine = 30 + 5 * i };
		}
		cs.mainCam = mainCam.transform;
		cs.hud = Hud().transform;
		cs.hudBoostMaterials = new[] { new Material(), new Material() };
		cs.tireMarkObject = tireMark;
		cs.PausePopup = Obj("Pause Popup").transform;
		cs.resetCarSpr = Sprite("Reset Car Button", null, 0, 0, "Reset").gameObject;
		// ControlScript and GameManager are linked both ways here.
		cs.gameManager = gm;
		gm.controlScript = cs;

		Obj("_TrafficManager").AddComponent<TrafficManager>();
		// The trigger at (30, 0, 30) is 10 ahead in z of the AI car at (30, 0.5, 20), which
		// carries the AICar tag and a capsule collider.
		Trigger(Obj("Traffic Trigger", null, 30, 0, 30)).gameObject.AddComponent<TrafficTrigger>();
		GameObject ai = Obj("AI Car", null, 30, 0.5f, 20);
		ai.tag = "AICar";
		ai.AddComponent<CapsuleCollider>();
	}

	/// <summary>
	/// The object is named "StartPoint " + dish, the name Program's Enter looks up; the trigger,
	/// marker, StartPoint and Shop share the spot at height 1.
	/// </summary>
	static StartPoint StartPointAt(string dish, int shopId, int missionShopId, float x, float z, string sprite) {
		GameObject g = Obj("StartPoint " + dish, null, x, 1, z);
		Trigger(g);
		Add<MeshRenderer>("Marker", g.transform);
		StartPoint point = g.AddComponent<StartPoint>();
		point.shop = g.AddComponent<Shop>();
		point.shop.ShopId = shopId;
		point.shop.missionShopId = missionShopId;
		point.restaurantSpriteName = sprite;
		return point;
	}

	static AwadSounds AwadSoundsObj(params StartPoint[] shops) {
		GameObject g = Obj("AwadSounds");
		AwadSounds sounds = g.AddComponent<AwadSounds>();
		sounds.awadSource = g.AddComponent<AudioSource>();
		// Clips are built from the AwadStates names in value order, so awadClips[(int)state] in
		// PlayAwadSound gets the clip named after its state: Success is 5 and plays the clip named
		// Success.
		string[] states = System.Enum.GetNames(typeof(AwadSounds.AwadStates));
		sounds.awadClips = System.Array.ConvertAll(states, s => new AudioClip { name = s });
		foreach(StartPoint shop in shops) {
			shop.shop.awadSounds = sounds;
		}
		return sounds;
	}

	static HUDScript Hud() {
		GameObject g = Obj("HUD");
		// The HUD object is made inactive before HUDScript and its parts are added.
		g.SetActive(false);
		HUDScript hud = g.AddComponent<HUDScript>();
		Camera cam = Obj("HUD Camera").AddComponent<Camera>();
		cam.orthographicSize = 4;
		hud.cam = cam;
		hud.meters = Add<MeshFilter>("Meters", g.transform).transform;
		hud.meterBack = Add<MeshFilter>("Meter Back", g.transform).transform;
		hud.boostMeter = Add<MeshFilter>("Boost Meter", g.transform).transform;
		hud.tempBoostMeter = Add<MeshFilter>("Temp Boost Meter", g.transform).transform;
		hud.rpmMeter = Add<MeshFilter>("Rpm Meter", g.transform).transform;
		hud.meterShade = Obj("Meter Shade", g.transform).transform;
		hud.comboostMeter = new Mesh { name = "Combo Boost Meter" };
		hud.comboostMeterBack = new Mesh { name = "Combo Boost Meter Back" };
		hud.comboostMeterShade = Obj("Combo Shade", g.transform);
		hud.comboostText = Obj("Combo Text", g.transform);
		hud.boostColors = new[] { Color.white, new Color(0.2f, 0.6f, 1f), new Color(1f, 0.5f, 0.1f), new Color(0.9f, 0.2f, 0.9f), new Color(0.2f, 1f, 0.3f) };
		hud.speedometer = Add<TextMesh>("Speedometer", g.transform).transform;
		hud.speedometerShadow = Add<TextMesh>("Speedometer Shadow", g.transform).transform;
		hud.gear = Add<TextMesh>("Gear", g.transform).transform;
		hud.gearShadow = Add<TextMesh>("Gear Shadow", g.transform).transform;
		hud.chainNumber = Add<TextMesh>("Chain", g.transform).transform;
		hud.chainNumberShadow = Add<TextMesh>("Chain Shadow", g.transform).transform;
		// Builds a text with four shadow copies as its children and returns them as main, then
		// shadow 0 to 3, the order the assignments below unpack.
		Transform[] Texts(string name) {
			Transform t = Add<TextMesh>(name, g.transform).transform;
			return new[] { t, Add<TextMesh>(name + " Shadow 0", t).transform, Add<TextMesh>(name + " Shadow 1", t).transform, Add<TextMesh>(name + " Shadow 2", t).transform, Add<TextMesh>(name + " Shadow 3", t).transform };
		}
		Transform[] s = Texts("Stunt");
		hud.stuntScore = s[0]; hud.stuntScoreShadow0 = s[1]; hud.stuntScoreShadow1 = s[2]; hud.stuntScoreShadow2 = s[3]; hud.stuntScoreShadow3 = s[4];
		s = Texts("Stunt Small");
		hud.stuntScoreSmall = s[0]; hud.stuntScoreShadowSmall0 = s[1]; hud.stuntScoreShadowSmall1 = s[2]; hud.stuntScoreShadowSmall2 = s[3]; hud.stuntScoreShadowSmall3 = s[4];
		s = Texts("Total Score");
		hud.totalScore = s[0]; hud.totalScoreShadow0 = s[1]; hud.totalScoreShadow1 = s[2]; hud.totalScoreShadow2 = s[3]; hud.totalScoreShadow3 = s[4];
		s = Texts("Temp Score");
		hud.tempScore = s[0]; hud.tempScoreShadow0 = s[1]; hud.tempScoreShadow1 = s[2]; hud.tempScoreShadow2 = s[3]; hud.tempScoreShadow3 = s[4];
		hud.guiLight = Obj("GUI Light", g.transform).AddComponent<Light>();
		return hud;
	}

	static Transform TireMarkPrefab() {
		// The tire mark is built inside a Host.Assets() scope, as the car is; ControlScript gets
		// its transform as tireMarkObject.
		using(Host.Assets()) {
			TireMarkScript mark = Add<TireMarkScript>("TireMark");
			mark.gameObject.AddComponent<MeshFilter>();
			mark.smoothTexture = new Texture2D();
			mark.rimMaterial = new Material { name = "Rim Mark" };
			return mark.transform;
		}
	}

	static Transform CarPrefab() {
		using(Host.Assets()) {
			GameObject car = Obj("Car");
			car.tag = "Player";
			car.AddComponent<Rigidbody>().mass = 20;
			car.AddComponent<Collider>();
			VehicleParent vp = car.AddComponent<VehicleParent>();
			vp.norm = Obj("Norm", car.transform).transform;
			vp.engine = Sound(car, "Engine");
			vp.wheels = new CarWheelScript[4];
			// Wheel i sits at (xs[i], -0.3, zs[i]): 0 front left, 1 front right, 2 rear left, 3
			// rear right.
			float[] xs = { -0.8f, 0.8f, -0.8f, 0.8f }, zs = { 1.3f, 1.3f, -1.3f, -1.3f };
			for(int i = 0; i < 4; i++) {
				GameObject colObj = Obj("WheelCol " + i, car.transform, xs[i], -0.3f, zs[i]);
				WheelCollider wheelCol = colObj.AddComponent<WheelCollider>();
				// CarWheelColScript records this 0.4 radius at Start as initialRadius.
				wheelCol.radius = 0.4f;
				CarWheelColScript colScript = colObj.AddComponent<CarWheelColScript>();
				// Only the rear wheels, with z below 0, are driven and take the handbrake, so
				// VehicleParent sends motor torque and the handbrake lock to wheels 2 and 3 alone;
				// right-side wheels are inverted.
				colScript.driven = colScript.ebrake = zs[i] < 0;
				colScript.invert = xs[i] > 0;
				// Both capsules get a WheelEnhance, whose Start fills unset popped sizes with half
				// the capsule's height and radius.
				colScript.wideCol = Obj("WideCol", colObj.transform).AddComponent<CapsuleCollider>();
				colScript.wideCol.gameObject.AddComponent<WheelEnhance>();
				colScript.vertCol = Obj("VertCol", colObj.transform).AddComponent<CapsuleCollider>();
				colScript.vertCol.gameObject.AddComponent<WheelEnhance>();

				GameObject wheelObj = Obj("Wheel " + i, colObj.transform);
				CarWheelScript wheel = wheelObj.AddComponent<CarWheelScript>();
				wheel.wheelCol = wheelCol;
				wheel.car = car.transform;
				wheel.tire = Add<MeshRenderer>("Tire", wheelObj.transform).transform;
				wheel.screech = Sound(wheelObj, "Screech");
				wheel.popSound = Sound(Obj("Pop", wheelObj.transform), "Pop");
				wheel.hitSnd = Sound(Obj("Land", wheelObj.transform), "Land");
				wheel.tireSnd = new[] { new AudioClip { name = "Tire Land" } };
				wheel.rimSnd = new AudioClip { name = "Rim Land" };
				wheel.rimScrape = new AudioClip { name = "Rim Scrape" };
				// The Sparks objects are parented to the car, not to the wheel, and each wheel's
				// spark is the ParticleSystem on the child Spark.
				GameObject sparks = Obj("Sparks " + i, car.transform);
				sparks.AddComponent<SparkScript>();
				wheel.spark = Obj("Spark", sparks.transform).AddComponent<ParticleSystem>();
				vp.wheels[i] = wheel;
			}
			return car.transform;
		}
	}
}
