/*
 * Plays each job through the game's own buttons and screens. Run commands call a method, press or
 * hold a button, type into a field or press a key. Wait advances the game clock, and Get reads
 * objects back. Every test begins from the state the Game base restores, and Start leaves the game
 * scene running. A second Start within one test leaves the static fields as they are.
 */
using System;
using System.Linq;
using Constants;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job of shared/JOBS.md that needs no server.</summary>
public class Jobs : Game
{
	[Fact]
	public void J01_StartShowsSplashThenBuildsTheGame()
	{
		// Loads the splash by hand instead of calling Start, so the progress text can be read
		// after one second and the e-mail set only then. The 1 + 1.7 seconds of play add up to
		// Start's 2.7.
		Host.Reset();
		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
		Wait(1);
		Assert.Contains("/ 13.799", Get<Text>("Splash.progressTxt").text);
		Environment.SetEnvironmentVariable("STUB_EMAIL", "player@example.com");
		Wait(1.7f);
		Assert.Null(GameObject.Find("Splash"));
		Assert.Equal(31, Controller.buildings.Length);
		Assert.Equal(0, Player.darkmatter);
		Assert.Equal(42, Controller.achievs.Length);
		Assert.Equal("Quark:  0", Get<Text>("Controller.buildingGOs[0]/nameGO").text);
		Assert.True(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated());
		Assert.False(IngameMenu.s.loginBt.activeSelf);
	}

	[Fact]
	public void J02_TapSpawnsAFallingColliderThatPaysMatter()
	{
		Start();
		Run("call CollisionSystem.TapBt");
		// The tap pays nothing until its collider has fallen: matter stays 0 while one collider is
		// active, and after two seconds exactly one tap production has been added.
		Assert.Equal(1, CollisionSystem.s.activeColliders);
		Assert.Equal(0, Player.matter);
		Wait(2);
		Assert.Equal(0, CollisionSystem.s.activeColliders);
		Assert.Equal(TapBuilding.getProd(), Player.matter, 6);
		Assert.Equal(1, Player.tapsAlltime);
	}

	[Fact]
	public void J03_OwnedBuildingsProduceWhileIdle()
	{
		Start();
		Player.matter = 50;
		Wait(0.1f);
		// One building 0 bought with the 50 matter yields the 0.5/s shown after four seconds of
		// play.
		Run("press Controller.buildingGOs[0]/cost");
		Assert.Equal(1, Controller.buildings[0].owned);
		Wait(4);
		Assert.True(Player.matter >= 1);
		Assert.Equal("0.5/s", IngameMenu.s.totalPerSecLb.text);
	}

	[Fact]
	public void J04_BuyingTenRevealsTheNextBuildingAndGivesAPoint()
	{
		Start();
		Player.matter = 1e6;
		Wait(0.1f);
		// Switches the buy amount so one press buys ten. Reaching ten gives the building its first
		// upgrade and one upgrade point, and reveals building 1 with its unlock overlay.
		Run("call IngameMenu.ChangeBuyBt");
		Run("press Controller.buildingGOs[0]/cost");
		Assert.Equal(10, Controller.buildings[0].owned);
		Assert.Equal(1, Controller.buildings[0].upgrades);
		Assert.Equal(1, Player.upgradePoints);
		Assert.True(Controller.s.buildingGOs[1].activeSelf);
		Assert.True(IngameMenu.s.overlay.activeSelf);
		Assert.Equal(C.GetString("Coll1"), IngameMenu.s.newColName.GetComponent<Text>().text);
		Run("call IngameMenu.NewColUnlockBt");
		Assert.False(IngameMenu.s.overlay.activeSelf);
	}

	[Fact]
	public void J05_BuyTap()
	{
		Start();
		Player.matter = 10;
		Wait(0.1f);
		// 10 matter is exactly the tap's first price (Rules checks calcTapCost at 10), so nothing
		// is left afterwards and the label starts with the player's name and 2.
		Run("call TapBuilding.UpgradeTapBt");
		Assert.Equal(2, TapBuilding.owned);
		Assert.Equal(0, Player.matter, 6);
		Assert.StartsWith(Player.name + ": 2", TapBuilding.s.nameTxt.text);
	}

	[Fact]
	public void J06_SpendAnUpgradePoint()
	{
		Start();
		Player.upgradePoints = 1;
		// With no choice open, the call with 1 opens the selection and spends the point. The call
		// with 2 then picks the third choice, the upgrade at index choices[2].
		Run("call IngameMenu.upgradeSelectionBt 1");
		Assert.True(IngameMenu.upgrading);
		Assert.Equal(0, Player.upgradePoints);
		int chosen = IngameMenu.choices[2];
		Assert.Equal(Controller.upgrades[chosen].buttonTxt, IngameMenu.s.option3Txt.text);
		Run("call IngameMenu.upgradeSelectionBt 2");
		Assert.Equal(1, Controller.upgrades[chosen].level);
		Assert.False(IngameMenu.upgrading);
		Run("call IngameMenu.ChangeUpgradeBt");
		Assert.Equal(C.UpgradeOption.Five, IngameMenu.upgradeOption);
	}

	[Fact]
	public void J07_InfoPanelOfABuildingAndOfTheTapBuilding()
	{
		Start();
		// The info panel picks its Coll and Description strings by building index; the tap
		// building uses Description31.
		Run("press Controller.buildingGOs[2]/info");
		Assert.Equal(C.GetString("Coll2"), InfoPanel.s.nameTxt.text);
		Assert.Equal(C.GetString("Description2"), InfoPanel.s.description.text);
		Run("call TapBuilding.showInfoBt");
		Assert.Equal(C.GetString("Description31"), InfoPanel.s.description.text);
		Run("call InfoPanel.Close");
		Assert.Equal("hide", InfoPanel.s.GetComponent<Animator>().LastTrigger);
	}

	[Fact]
	public void J08_NavigateBetweenScreensAndToasts()
	{
		Start();
		// The opened menu slides to x 0, and Escape leads back to the buildings screen.
		Run("call MenuControl.guildBtClick");
		Assert.Equal(C.MenuStates.Guild, MenuControl.s.curState);
		Assert.Equal(0, MenuControl.s.guildMenu.transform.localPosition.x);
		Run("key Escape");
		Assert.Equal(C.MenuStates.Buildings, MenuControl.s.curState);
		Run("call MenuControl.prestigeBtClick");
		Assert.Equal(1, MenuControl.s.prestigeMenu.GetComponent<CanvasGroup>().alpha);
		Run("call IngameMenu.downBt");
		Assert.True(IngameMenu.tapMaximized);
		// Info1Bt puts a prefab clone under the canvas whose grandchild holds the text. Pressing
		// the clone and playing briefly leaves the canvas with no children.
		Run("call PrestigeMenu.Info1Bt");
		Assert.Equal(C.GetString("Info1Bt"), Get<Text>("Controller.canvas/prefab(Clone)/Child0/Child0").text);
		Run("press Controller.canvas/prefab(Clone)");
		Wait(0.1f);
		Assert.Equal(0, Controller.s.canvas.childCount);
	}

	[Fact]
	public void J09_AbilitiesForDarkMatter()
	{
		Start();
		Player.darkmatter = 1000;
		Run("call AbilityMenu.hardCollisionsBtClick");
		Assert.Equal(2, AbilityMenu.getProdBoost());
		Run("call AbilityMenu.matterBt");
		Assert.Equal(1000, Player.matter);
		Run("call AbilityMenu.multiTapBt");
		Assert.Equal(1, AbilityMenu.multitapping);
		Run("call AbilityMenu.autoTapBt");
		// The four abilities cost 420 dark matter together, leaving 580 of 1000. Matter then grows
		// past the 1000 from matterBt while the game plays.
		Assert.Equal(1000 - 10 - 10 - 200 - 200, Player.darkmatter);
		Wait(3);
		Assert.True(Player.matter > 1000);
	}

	[Fact]
	public void J10_ImplodeForAntimatterDoubledByAnAd()
	{
		Start();
		Player.matterThisRun = 1e12;
		Player.matter = 5;
		Run("call MenuControl.prestigeBtClick");
		Wait(0.1f);
		// 1e12 matter this run is worth 100 antimatter (Rules denies the doubling and gets 100).
		// Confirming leads to the doubling offer, and accepting it gives 200.
		Run("call PrestigeMenu.prestigeNowBt");
		Assert.Equal(C.Offer.Confirm, PlayAd.offer);
		Run("press OfferPanel.accept");
		Assert.Equal(C.Offer.TwiceAM, PlayAd.offer);
		Run("press OfferPanel.accept");
		Assert.Equal(200, Player.antimatter, 6);
		Assert.Equal(0, Player.matter);
		Assert.Equal(0, Player.matterThisRun);
		Assert.Equal(1, Player.collapsedAlltime);
	}

	[Fact]
	public void J11_BuyLevelAndSalvageAnArtifact()
	{
		Start();
		Player.antimatter = 1000;
		// 1000 antimatter is exactly the first artifact's price; which artifact it unlocks is
		// looked up afterwards.
		Run("call PrestigeMenu.BuyArtifactBt");
		Assert.Equal(1, PrestigeMenu.ownedArtifacts);
		Artifact owned = Controller.artifacts.Single(a => a.unlocked);
		Assert.Equal(0, Player.antimatter);
		Player.antimatter = 100;
		Run("call MenuControl.prestigeBtClick");
		// Holding the buy button for half a second buys several levels from 100 antimatter.
		Program.Run("hold Controller.artifacts[" + owned.id + "].GO.buyBt 0.5");
		Assert.True(owned.level > 2);
		owned.sellBt();
		Run("press OfferPanel.accept");
		Assert.Equal(C.Offer.SellConf, PlayAd.offer);
		double before = Player.antimatter;
		// On the SellConf offer it is deny that salvages, refunding 250 here.
		Run("press OfferPanel.deny");
		Assert.False(owned.unlocked);
		Assert.Equal(before + 250, Player.antimatter, 6);
		Artifact maxed = Controller.artifacts[15];
		maxed.level = 100;
		maxed.updateArtifactMaxed();
		// An artifact marked maxed at level 100 ignores the held buy button and takes no
		// antimatter.
		Program.Run("hold Controller.artifacts[15].GO.buyBt 0.1");
		Assert.Equal(100, maxed.level);
		Assert.Equal(before + 250, Player.antimatter, 6);
	}

	[Fact]
	public void J12_SingularityTurnsArtifactsIntoLevels()
	{
		Start();
		foreach (Artifact a in Controller.artifacts)
			a.unlock();
		// With every artifact unlocked and one upgraded, the ascend text reads 23, the experience
		// granted two seconds after ascending.
		Controller.artifacts[0].upgrade();
		Run("call SingularityPanel.DecideBt");
		Assert.Equal(C.GetString("AscendInfo").Replace("$", "23"), SingularityPanel.s.knowledge.text);
		Run("call SingularityPanel.AscendBt");
		Assert.All(Controller.artifacts, a => Assert.False(a.unlocked));
		Wait(2);
		Assert.Equal(23, Player.singularityExp);
		Assert.True(SingularityPanel.s.closeBt.interactable);
	}

	[Fact]
	public void J13_TimeAwayGivesATimeWarpAndRemindersArePlanned()
	{
		Start();
		IdleReward.away = 3600;
		Run("call IdleReward.ShowIdleRewardMenu");
		// One hour away shows as 1 in the h parameter and gives a 900 warp. The multiplier rises
		// above 1 within five seconds, and pausing schedules three reminders.
		Assert.Equal("1", IdleReward.s.param.GetParameterValue("h"));
		Run("call IdleReward.rewardOkBt");
		Assert.Equal(900, IdleReward.warpTime);
		Wait(5);
		Assert.True(IdleReward.mult > 1);
		Run("pause on");
		Assert.Equal(3, Assets.SimpleAndroidNotifications.NotificationManager.scheduled.Count);
	}

	[Fact]
	public void J14_ClaimTheDailyReward()
	{
		Start();
		// The daily panel is already asked to show on start. Claiming day 0 gives 10 dark matter.
		// Reopening then shows the claim button disabled and a countdown that begins at 22 hours.
		Assert.True(DailyReward.s.GetComponent<Animator>().WasTriggered("show"));
		Player.darkmatter = 0;
		Run("call DailyReward.ClaimBt");
		Assert.Equal(10, Player.darkmatter);
		Assert.Equal(1, DailyReward.rewardDay);
		Run("call DailyReward.dailyRewardsBt");
		Wait(0.1f);
		Assert.False(DailyReward.s.claimBt.interactable);
		Assert.Matches(@"^Next daily reward in 22h \d+m \d+s$", DailyReward.s.info.text);
	}

	[Fact]
	public void J15_GemOfferGivesABoostAfterTheAd()
	{
		Start();
		// Seeding the random generator fixes which offer the gem button opens. The test passes on
		// a rise in any of the five rewards it checks.
		UnityEngine.Random.InitState(3);
		Run("call IngameMenu.gemBt");
		C.Offer offer = PlayAd.offer;
		double darkmatter = Player.darkmatter, matter = Player.matter;
		int speed = AbilityMenu.doubleSpeedTimer, prod = AbilityMenu.doubleProdTimer, tap = AbilityMenu.doubleTapTimer;
		Run("press OfferPanel.accept");
		Assert.True(Player.darkmatter > darkmatter || Player.matter > matter || AbilityMenu.doubleSpeedTimer > speed
			|| AbilityMenu.doubleProdTimer > prod || AbilityMenu.doubleTapTimer > tap, "no reward for " + offer);
	}

	[Fact]
	public void J16_CollectAnAchievementReward()
	{
		Start();
		Player.tapsAlltime = 100;
		Player.darkmatter = 0;
		Run("call HomeMenu.ShowAchievementsBt");
		Assert.Equal("100/100", Get<Text>("Controller.achievs[0].GO/Progress").text);
		Assert.True(Controller.s.achievementsInfoBt.activeSelf);
		Run("press Controller.achievs[0].GO/Reward");
		Assert.Equal(5, Player.darkmatter);
		Assert.Equal(1, Controller.achievs[0].collected);
		Assert.False(Controller.s.achievementsInfoBt.activeSelf);
	}

	[Fact]
	public void J17_ShopSellsOnlyWhatIsPaid()
	{
		Start();
		Player.darkmatter = 0;
		Run("call ShopMenu.BuyGems1Bt");
		Assert.Equal(0, Player.darkmatter);
		// Purchases fail unless PayNextPurchase is called first; a paid first gem pack gives 250
		// dark matter.
		UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
		Run("call ShopMenu.BuyGems1Bt");
		Assert.Equal(250, Player.darkmatter);
	}

	[Fact]
	public void J18_WatchAnAdForMatter()
	{
		Start();
		Run("call ShopMenu.WatchAdBt");
		Wait(0.1f);
		Assert.Equal(1000, Player.matter);
	}

	[Fact]
	public void J19_SettingsAreKeptAcrossStarts()
	{
		Start();
		// The second Start does not reset static fields, so the push setting is checked directly
		// in PlayerPrefs.
		Run("call HomeMenu.SwapNotationBt");
		Run("call HomeMenu.NotificationBt");
		Run("type Music.musicBtSlider 0.2");
		Run("call HomeMenu.MusicVolumeSlider");
		Run("call HomeMenu.VibrationBt");
		Start();
		Assert.True(Converter.scienceNotation);
		Assert.Equal(0, PlayerPrefs.GetInt("push"));
		Assert.Equal(0.2f, Music.s.music.volume, 3);
		Assert.True(Music.s.vibrationOn);
	}

	[Fact]
	public void J23_EditThePlayerName()
	{
		Start();
		// The tap label takes the new name as soon as it is accepted, while Player.name is checked
		// only after Close.
		Run("call NamePanel.EditNameBt");
		Run("type NamePanel.nameField Zed");
		Run("call NamePanel.OnValueChanged");
		Assert.True(NamePanel.s.acceptBt.interactable);
		Run("call NamePanel.AcceptName");
		Assert.Equal("Zed: 1", TapBuilding.s.nameTxt.text);
		Run("call NamePanel.Close");
		Assert.Equal("Zed", Player.name);
	}

	[Fact]
	public void J24_StatsPanel()
	{
		Start();
		Controller.buildings[0].owned = 7;
		Run("call MyStats.statsBt");
		Assert.Equal(C.GetString("Stats ColliderSum") + " 7", MyStats.s.colliderLvl.text);
		Run("call MenuControl.backBtClick");
		Assert.False(MyStats.s.isShowing);
	}

	[Fact]
	public void J25_SaveIsLoadedOnTheNextStartAndCanBeWiped()
	{
		Start();
		Player.matter = 1234;
		Run("call HomeMenu.QuitBt");
		Assert.True(Host.quitRequested);
		// Zeroing matter before the restart makes the 1234 afterwards come from the save written
		// on quit.
		Player.matter = 0;
		Start();
		Assert.Equal(1234, Player.matter);
		Run("call HomeMenu.WipeSaveBt");
		Run("press OfferPanel.accept");
		Assert.False(PlayerPrefs.HasKey("Save"));
	}

	[Fact]
	public void J28_TutorialBlinksUntilOpened()
	{
		Start();
		// The tutorial button's available flag is set on start and cleared when the tutorial is
		// opened.
		Animator button = TutorialPanel.s.tutorialBt.GetComponent<Animator>();
		Assert.True(button.GetBool("available"));
		Run("call IngameMenu.TutorialBtClick");
		Assert.False(button.GetBool("available"));
		Assert.True(TutorialPanel.s.tutRead);
		Run("call TutorialPanel.Close");
		Assert.Equal("hide", TutorialPanel.s.GetComponent<Animator>().LastTrigger);
	}

	[Fact]
	public void J29_SystemMailEntryOpensAndCloses()
	{
		Start();
		// The message starts shown, so each Click flips it: hidden, then shown again.
		Run("call SystemMailPanel.Show");
		Run("call SystemMailEntry.Click");
		Assert.False(Get<GameObject>("SystemMailEntry.message").activeSelf);
		Run("call SystemMailEntry.Click");
		Assert.True(Get<GameObject>("SystemMailEntry.message").activeSelf);
		Run("call SystemMailPanel.Close");
		Assert.Equal("hide", SystemMailPanel.s.GetComponent<Animator>().LastTrigger);
	}

	[Fact]
	public void J30_LinksAndSounds()
	{
		Start();
		Run("call HomeMenu.BetaTestingBt");
		// Opened links appear as [OpenURL] lines in the captured console output.
		Assert.Contains("[OpenURL] http://forum.example", Printed);
		Run("press MenuControl.buildingsBt");
		Assert.True(Music.s.buttonclick.isPlaying);
		Assert.True(Music.s.music.isPlaying);
		Run("call UpdateMenu.DownloatBt");
		Assert.Contains("[OpenURL] market://details", Printed);
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void J31_MeasurePerfPrintsAfterAHundredRuns()
	{
		// The loop runs 101 times, 0 through 100, before a [Log] line is expected.
		for (int i = 0; i <= 100; i++)
			MeasurePerf.Measure();
		Assert.Contains("[Log] ", Printed);
	}
}
