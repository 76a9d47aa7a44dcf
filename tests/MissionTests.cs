/*
 * Plays the delivery missions of the game scene. It covers locked and open shops, timed deliveries
 * from plain and scripted shops, payouts, failure, the popup buttons, the first-run tutorial, star
 * progress and interstitial pacing. Play.Enter with a point's name starts or ends a mission there.
 * The tests then check GameManager state, popup x positions (0 shown, -2000 hidden) and
 * CryptoPlayerPrefs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests {

	/// <summary>
	/// Single throws unless exactly one goal point is lit, so each use also checks that only one
	/// destination is active.
	/// </summary>
	static DestinationPoint Lit() => Play.Manager.goalPoints.Single(g => g.pointActive);
	static float X(string popup) => GameObject.Find(popup).transform.localPosition.x;
	/// <summary>
	/// Expected timer: distance over 10, times 0.6, rounded; a point 250 units away gives 15
	/// seconds.
	/// </summary>
	static int DistanceTime(StartPoint from, DestinationPoint to) => Mathf.RoundToInt((to.transform.position - from.transform.position).magnitude / 10 * 0.6f);

	[Fact]
	public void LockedShopStaysClosedUntilItsStageLockIsSaved() {
		Play.Start("Game");
		// Without StageLock2 the pizza start point is not found, since GameObject.Find skips
		// inactive objects, and its lock shows.
		Assert.False(GameObject.Find("StartPoint Pizza"));
		Assert.True(GameObject.Find("Pizza Lock").activeSelf);
		Play.Start("Game", ("StageLock2", 1));
		Assert.True(GameObject.Find("StartPoint Pizza"));
		Assert.False(GameObject.Find("Pizza Lock"));
	}

	[Fact]
	public void PlainShopStartsARandomTimedDelivery() {
		Play.Start("Game");
		GameManager gm = Play.Manager;
		StartPoint falafel = Play.Find<StartPoint>("StartPoint Falafel");
		Play.Enter("StartPoint Falafel");

		// Entering a plain shop turns every start point off, lights one destination and points the
		// objective arrow at it.
		Assert.All(gm.startPoints, p => Assert.False(p.pointActive));
		DestinationPoint lit = Lit();
		Assert.Same(lit.transform, gm.objectiveFinder.Goal);
		// Plain shops get at least 10 seconds: a 100-unit trip rounds to 6 seconds and is raised
		// to 10.
		Assert.Equal(Math.Max(10, DistanceTime(falafel, lit)), gm.gameTimer.playTime);
		Assert.Equal("Mission Start", gm.missionStatus.spriteNames[gm.missionStatus.spriteId]);
		// The reward is drawn from 10 to 49, the shop's own clip plays, and the timer then counts
		// down one per second.
		Assert.InRange(gm.tempReward, 10, 49);
		Assert.Equal("Falafel", Play.Clip);
		int time = gm.gameTimer.playTime;
		Host.Seconds(1.1f);
		Assert.Equal(time - 1, gm.gameTimer.playTime);
	}

	[Fact]
	public void ScriptedShopShowsItsMissionPopupThatSlidesInAndHides() {
		Play.Start("Game", ("StageLock0", 1));
		StartPoint shawerma = Play.Find<StartPoint>("StartPoint Shawerma");
		Play.Enter("StartPoint Shawerma");

		ShopMission mission = shawerma.shopMissions[0];
		Assert.True(mission.missionDestination.pointActive);
		// Scripted missions add their own missionTime to the distance time.
		Assert.Equal(DistanceTime(shawerma, mission.missionDestination) + mission.missionTime, Play.Manager.gameTimer.playTime);
		StartPointDetails popup = Play.Find<StartPointDetails>("Mission Start Popup");
		Assert.Equal("Shawerma (1)", popup.restaurantNames.spriteNames[popup.restaurantNames.spriteId]);
		Assert.Equal("1", popup.missionNo.text);
		Assert.Equal("40", popup.missionReward.text);
		Assert.True(popup.transform.localPosition.x < 0.2f);
		// The popup shows the shop name, mission 1 and reward 40, and its buttons stay disabled
		// while it slides in.
		Assert.All(popup.buttonColliders, c => Assert.False(c.enabled));

		while (popup.transform.localPosition.x <= 0.2f) Host.Step();
		Host.Step();
		Assert.All(popup.buttonColliders, c => Assert.True(c.enabled));
		Host.Seconds(2.5f);
		Assert.Equal(-2000f, popup.transform.localPosition.x);
		Assert.Equal(1f, popup.restaurantNames.color.a, 3);
		Assert.Equal(1f, popup.restaurantNames.scale.x, 3);

		// A second ShowMissionPopup 1 s after the first keeps the popup up 2.5 s after that call,
		// and it is gone 0.6 s later, so the later call sets when it hides.
		Play.Manager.ShowMissionPopup(1);
		Host.Seconds(1);
		Play.Manager.ShowMissionPopup(1);
		Host.Seconds(2.5f);
		Assert.True(popup.transform.localPosition.x > 0.2f);
		Host.Seconds(0.6f);
		Assert.Equal(-2000f, popup.transform.localPosition.x);
	}

	[Fact]
	public void DeliveringPaysRewardPlusSecondsLeft() {
		Play.Start("Game", ("TotalScore", 7));
		GameManager gm = Play.Manager;
		Play.Enter("StartPoint Falafel");
		int reward = gm.tempReward;
		// The payout is the reward plus the whole seconds left: with 7 saved, a reward of 30 and 8
		// s left, 45 is saved.
		Host.Seconds(2.1f);
		int left = gm.gameTimer.playTime;
		Play.Enter(Lit().name);

		Assert.Equal(0f, X("Mission Success Popup"));
		Assert.Equal(reward.ToString(), Play.Find<tk2dTextMesh>("Reward Amount").text);
		Assert.Equal(left.ToString(), Play.Find<tk2dTextMesh>("Time Bonus").text);
		Assert.Equal((reward + left).ToString(), Play.Find<tk2dTextMesh>("Total").text);
		Assert.Equal((reward + left).ToString(), gm.Score.text);
		Assert.Equal(7 + reward + left, CryptoPlayerPrefs.GetInt("TotalScore"));
		Assert.Equal("Success", Play.Clip);
		// After a delivery the objective arrow is parked, the shop arrow is shown, all active
		// shops are relit and no goal is lit.
		Assert.Equal(gm.hideArrowPosition, gm.objectiveFinder.transform.localPosition);
		Assert.NotEqual(gm.hideArrowPosition, gm.restaurantFinder.transform.localPosition);
		Assert.All(gm.startPoints.Where(p => p.gameObject.activeSelf), p => Assert.True(p.pointActive));
		Assert.DoesNotContain(gm.goalPoints, g => g.pointActive);
	}

	[Fact]
	public void OnlyTheLitDestinationCounts() {
		Play.Start("Game");
		Play.Enter("StartPoint Falafel");
		// An unlit destination is ignored: the mission runs on, nothing is paid and the success
		// popup stays hidden.
		Play.Enter(Play.Manager.goalPoints.First(g => !g.pointActive).name);
		Assert.True(Play.Manager.missionStarted);
		Assert.Equal(0, CryptoPlayerPrefs.GetInt("TotalScore"));
		Assert.Equal(-2000f, X("Mission Success Popup"));
	}

	[Fact]
	public void ScriptedDeliveryMovesTheShopOnAndKeepsProgress() {
		Play.Start("Game", ("StageLock0", 1));
		Play.Enter("StartPoint Shawerma");
		// Delivering scripted mission 1 saves one star for shop 0; after ContinuePlay the shop
		// offers mission 2, to Destination 2.
		Play.Enter("Destination 0");
		Assert.Equal(1, CryptoPlayerPrefs.GetInt("ShopStars0"));
		Play.Manager.ContinuePlay();
		Play.Enter("StartPoint Shawerma");
		Assert.Equal("2", Play.Find<tk2dTextMesh>("Mission No").text);
		Assert.True(GameObject.Find("Destination 2").GetComponent<DestinationPoint>().pointActive);

		// Leaving for Loading saves the mission progress as ms1.
		Host.LoadScene("Loading");
		Assert.Equal(1, CryptoPlayerPrefs.GetInt("ms1"));
	}

	[Fact]
	public void RunningOutOfTimeFailsOnce() {
		Play.Start("Game");
		GameManager gm = Play.Manager;
		Play.Enter("StartPoint Falafel");
		Host.Seconds(1.25f);
		// The timer text adds a tenths digit to the whole-second counter, here .8 at 1.25 s in.
		Assert.Equal((gm.gameTimer.playTime) + ".8", gm.gameTimer.timeDisplay.text);
		// Waiting out the time fails the mission once; after ContinuePlay, a further MissionFailed
		// call leaves the popup hidden.
		Host.Seconds(gm.gameTimer.playTime + 0.5f);

		Assert.Equal(0f, X("Mission Failed Popup"));
		Assert.Equal("Fail", Play.Clip);
		Assert.All(gm.startPoints.Where(p => p.gameObject.activeSelf), p => Assert.True(p.pointActive));
		gm.ContinuePlay();
		Host.Step();
		gm.MissionFailed();
		Assert.Equal(-2000f, X("Mission Failed Popup"));
	}

	[Fact]
	public void PopupButtonsCancelContinueAndPlay() {
		Play.Start("Game", ("StageLock0", 1), ("tutorial", 1));
		GameManager gm = Play.Manager;
		Play.Enter("StartPoint Shawerma");
		gm.HideControls();
		gm.controlScript.StopCar();
		// MissionCancel ends the mission unpaid, shows the UI again, clears the brake axis and
		// e-brake, and hides the start popup.
		gm.MissionCancel();
		Assert.False(gm.missionStarted);
		Assert.Equal(0, CryptoPlayerPrefs.GetInt("TotalScore"));
		Assert.DoesNotContain(gm.goalPoints, g => g.pointActive);
		Assert.True(GameObject.Find("UI"));
		Assert.Equal(0f, ControlScript.brakeAxisStatic);
		Assert.False(ControlScript.ebrakeStaticState);
		Assert.Equal(-2000f, X("Mission Start Popup"));

		Play.Enter("StartPoint Shawerma");
		// With the timer stopped, MissionPlay starts it again, so it counts down one second within
		// 1.1 s.
		gm.gameTimer.StopTimer();
		int time = gm.gameTimer.playTime;
		gm.MissionPlay();
		Host.Seconds(1.1f);
		Assert.Equal(time - 1, gm.gameTimer.playTime);
	}

	[Fact]
	public void TutorialShowsOnTheFirstRunOnly() {
		// Without the tutorial key, the tutorial card shows at y 0 and the UI is hidden.
		// HideTutorial moves the card to 2000 and brings the UI back, and a reload keeps the card
		// away.
		Play.Start("Game");
		Assert.Equal(0f, Play.Manager.tutorial.localPosition.y);
		Assert.False(GameObject.Find("UI"));
		Play.Manager.HideTutorial();
		Assert.Equal(2000f, Play.Manager.tutorial.localPosition.y);
		Assert.True(GameObject.Find("UI"));

		Host.LoadScene("Game");
		Host.Step();
		Assert.Equal(2000f, Play.Manager.tutorial.localPosition.y);
		Assert.True(GameObject.Find("UI"));
	}

	[Fact]
	public void MissionProgressMovesIntoShopStarsOnce() {
		// A saved ms1 of 2 moves into ShopStars0 only once: a reload leaves 2, and
		// SetShopsStars(0, 3) adds to give 5.
		Play.Start("Game", ("ms1", 2), ("StageLock0", 1));
		Assert.Equal(2, CryptoPlayerPrefs.GetInt("ShopStars0"));
		Host.LoadScene("Game");
		Host.Step();
		Assert.Equal(2, CryptoPlayerPrefs.GetInt("ShopStars0"));
		Play.Manager.SetShopsStars(0, 3);
		Assert.Equal(5, CryptoPlayerPrefs.GetInt("ShopStars0"));
	}

	[Fact]
	public void InterstitialOnCallZeroAndEveryAdRequestCalls() {
		Play.Start("Game");
		GameManager gm = Play.Manager;
		int[] shownAfter = new int[61];
		// An interstitial shows on call 0 and on every 30th call after it: the count is 1 through
		// call 29, 2 from call 30 and 3 at call 60.
		for (int call = 0; call < 61; call++) {
			gm.ShowInterstital();
			shownAfter[call] = gm.fyberManager.interstitialsShown;
		}
		Assert.Equal(1, shownAfter[0]);
		Assert.Equal(1, shownAfter[29]);
		Assert.Equal(2, shownAfter[30]);
		Assert.Equal(2, shownAfter[59]);
		Assert.Equal(3, shownAfter[60]);
	}
}
