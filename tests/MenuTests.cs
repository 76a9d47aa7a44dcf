/*
 * Runs the menu scenes through the Host and Play helpers. It covers the splash sequence into
 * Loading and the main menu, loading a requested scene, quitting on Escape, wiping saved keys and
 * the two-tap car purchase, reading results back through CryptoPlayerPrefs, renderers and the buy
 * button's position.
 */
using UnityEngine;
using Xunit;

public class MenuTests {

	[Fact]
	public void SplashShowsEachSpriteAloneThenLoadingOpensTheMainMenu() {
		Play.Start("Splash");
		tk2dSprite[] screens = Play.Find<Splash>("Splash").splashScreens;
		Assert.True(screens[0].renderer.enabled);
		Assert.False(screens[1].renderer.enabled);
		// 3.05 s is just past the first screen's time. The scene must then move to Loading before
		// Time.time reaches 7, and to Main Menu two steps later.
		Host.Seconds(3.05f);
		Assert.False(screens[0].renderer.enabled);
		Assert.True(screens[1].renderer.enabled);
		while (Host.loadedLevel == "Splash" && Time.time < 7) Host.Step();
		Assert.Equal("Loading", Host.loadedLevel);
		Host.Step(2);
		Assert.Equal("Main Menu", Host.loadedLevel);
	}

	[Fact]
	public void LoadingOpensTheRequestedSceneAndClearsIt() {
		// levelToLoad is set before Host.Reset and Scenes.Register; Loading opens that scene
		// within two steps and leaves the field empty.
		Loading.levelToLoad = "Splash";
		Host.Reset();
		Scenes.Register();
		Host.LoadScene("Loading");
		Host.Step(2);
		Assert.Equal("Splash", Host.loadedLevel);
		Assert.Equal(string.Empty, Loading.levelToLoad);
	}

	[Fact]
	public void EscapeAsksToQuit() {
		Play.Start("Main Menu");
		Host.Step();
		Assert.False(Host.quitRequested);
		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void ResetValuesWipesSavedKeysOnlyWhenAsked() {
		Play.Start("Main Menu", ("TotalScore", 5), ("StageLock0", 1));
		Assert.True(CryptoPlayerPrefs.HasKey("TotalScore"));
		ResetValues reset = Play.Find<ResetValues>("ResetValues");
		// The scene's own ResetValues kept TotalScore, because doReset was off; a copy made with
		// doReset on wipes both keys as soon as it is instantiated.
		reset.doReset = true;
		Object.Instantiate(reset.gameObject, Vector3.zero, Quaternion.identity);
		Assert.False(CryptoPlayerPrefs.HasKey("TotalScore"));
		Assert.False(CryptoPlayerPrefs.HasKey("StageLock0"));
	}

	[Fact]
	public void BuyButtonArmsOnFirstTapAndBuysOnSecond() {
		Play.Start("Main Menu");
		GameObject button = GameObject.Find("CarBuyButton");
		Assert.Equal(1f, button.transform.position.x, 3);
		// ShowBuyButton(500) writes the price. The first tap arms the button, showing Buy Now and
		// hiding the coins and the price.
		button.GetComponent<CarBuyButton>().ShowBuyButton(500);
		Assert.Equal("500", Play.Find<tk2dTextMesh>("Price").text);
		Assert.False(Play.Find<MeshRenderer>("Buy Now").enabled);

		button.SendMessage("BuyPressButton");
		Assert.True(Play.Find<MeshRenderer>("Buy Now").enabled);
		Assert.False(Play.Find<MeshRenderer>("Coins").enabled);
		Assert.False(Play.Find<MeshRenderer>("Price").enabled);

		// With 800 coins the second tap buys: 800 - 500 = 300. Car 1 becomes owned and selected,
		// and the button moves out to y 2000.
		CryptoPlayerPrefs.SetInt("TotalScore", 800);
		button.SendMessage("BuyPressButton");
		Assert.Equal(300, CryptoPlayerPrefs.GetInt("TotalScore"));
		Assert.Equal(1, CryptoPlayerPrefs.GetInt("PlayCar"));
		Assert.Equal(1, CryptoPlayerPrefs.GetInt("CarId"));
		Assert.Equal(2000f, button.transform.localPosition.y);
	}

	[Fact]
	public void BuyButtonRefusesTooFewCoinsAndDisarmsWhenLeftAlone() {
		Play.Start("Main Menu", ("TotalScore", 100));
		GameObject button = GameObject.Find("CarBuyButton");
		// With 100 coins, two taps buy nothing and the button stays at y 0.
		button.SendMessage("BuyPressButton");
		button.SendMessage("BuyPressButton");
		Assert.Equal(100, CryptoPlayerPrefs.GetInt("TotalScore"));
		Assert.False(CryptoPlayerPrefs.HasKey("PlayCar"));
		Assert.Equal(0f, button.transform.localPosition.y);

		// With a 2 s timeout the button is still armed at 1 s, and by 2.1 s the price shows again.
		button.GetComponent<CarBuyButton>().buyTimeOutButton = 2;
		Host.Seconds(1);
		Assert.True(Play.Find<MeshRenderer>("Buy Now").enabled);
		Host.Seconds(1.1f);
		Assert.False(Play.Find<MeshRenderer>("Buy Now").enabled);
		Assert.True(Play.Find<MeshRenderer>("Price").enabled);
	}
}
