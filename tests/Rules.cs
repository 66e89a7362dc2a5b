/*
 * Checks the numbers behind the jobs: prices, production, milestones, notation, implosion,
 * artifacts, time warp, daily streak, saves, offers, names, store receipts, taps and special
 * effects. Most tests set fields directly and call the game's methods, so each exact value traces
 * back to the settings made just before it.
 */
using System;
using System.Linq;
using Constants;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class Rules : Game
{
	[Fact]
	public void BuildingAndTapCostAndProduction()
	{
		Start();
		// Building 1 costs 555 with none owned and 675.99 for the next one, a factor of 1.218.
		Assert.Equal(555, Controller.buildings[1].getCost(0), 6);
		Assert.Equal(675.99, Controller.buildings[1].getCost(1), 6);
		Controller.buildings[2].owned = 1;
		Assert.Equal(117.7225, Controller.buildings[2].getProd(), 6);
		Controller.upgrades[C.U.Prod].levelUp(1);
		// One level of the production upgrade lifts building 2 by a tenth: 117.7225 × 1.1 =
		// 129.49475.
		Assert.Equal(129.49475, Controller.buildings[2].getProd(), 6);
		Assert.Equal(4.805, Controller.buildings[2].cd, 6);
		Assert.Equal(10, TapBuilding.calcTapCost(), 6);
		Run("call IngameMenu.ChangeBuyBt");
		// After the buy amount is switched, the tap price becomes 302.1164553 instead of the
		// single 10.
		Assert.Equal(302.1164553, TapBuilding.calcTapCost(), 6);
	}

	[Fact]
	public void MaxBuysWhatTheMatterCovers()
	{
		Start();
		IngameMenu.buyOption = C.BuyOption.Max;
		Player.matter = 190;
		// With 190 matter, Max buys three for 183.665, leaving 190 − 183.665 = 6.335.
		Assert.Equal(183.665, Controller.buildings[0].calcCost(), 6);
		Assert.Equal(C.GetString("Buy") + " 3", Controller.s.buildingGOs[0].GetComponent<BuildingGO>().costInfo.text);
		Controller.buildings[0].BuyBuildingBt(0);
		Assert.Equal(3, Controller.buildings[0].owned);
		Assert.Equal(6.335, Player.matter, 6);
	}

	[Fact]
	public void MilestonesDoubleOutputAndGiveUpgradePoints()
	{
		Start();
		// findExistingGoal gives the highest goal reached, 0 below the first goal of 10, and
		// findNextGoal the one after it.
		Assert.Equal(10, Controller.findNextGoal(0));
		Assert.Equal(150, Controller.findNextGoal(100));
		Assert.Equal(200, Controller.findNextGoal(150));
		Assert.Equal(0, Controller.findExistingGoal(9));
		Assert.Equal(25, Controller.findExistingGoal(25));
		Assert.Equal(100, Controller.findExistingGoal(149));
		Player.matter = 1e9;
		Controller.buildings[0].buy(0, 25);
		Assert.Equal(2, Player.upgradePoints);
		Assert.Equal(2, Controller.buildings[0].upgrades);
		// Buying 25 passes the goals 10 and 25. That gives two upgrades, two points and production
		// of 4 × 1.0215^24, and the slider then aims at 50.
		Assert.Equal(4 * Math.Pow(1.0215, 24), Controller.buildings[0].getProd(), 6);
		Assert.Equal("Upgrade\n25/50", Controller.s.buildingGOs[0].GetComponent<BuildingGO>().lvlSliderTxt.text);
	}

	[Fact]
	public void NumberNotation()
	{
		Assert.Equal("999.99", Converter.Convert(999.994));
		Assert.Equal("1.23k", Converter.Convert(1234));
		Assert.Equal("1.5M", Converter.Convert(1.5e6));
		Assert.Equal("2B", Converter.Convert(2e9));
		Assert.Equal("3.46T", Converter.Convert(3.456e12));
		Start();
		// The letter suffixes from 1e15 up are checked only after Start.
		Assert.Equal("1aa", Converter.Convert(1e15));
		Assert.Equal("1.23ac", Converter.Convert(1.234e17));
		Run("call HomeMenu.SwapNotationBt");
		Assert.Equal("1.23e17", Converter.Convert(1.234e17));
	}

	[Fact]
	public void ImplosionGainAndReset()
	{
		Start();
		Player.matterThisRun = 1e12;
		Player.doubleAntimatter = 1;
		Controller.artifacts[C.A.Anti].effect = 50;
		Controller.artifacts[C.A.Recov].effect = 1000;
		Controller.artifacts[C.A.Preserv].effect = 3;
		Controller.artifacts[C.A.Chrono].effect = 30;
		Controller.buildings[0].owned = 4;
		Run("call MenuControl.prestigeBtClick");
		Wait(0.1f);
		// 1e12 matter this run is worth 100 antimatter, which the double and Anti settings turn
		// into 300. The Recov effect becomes the starting matter, Preserv the upgrade points and
		// Chrono the chrono buff.
		Assert.Equal(100, PrestigeMenu.theoGet, 6);
		PrestigeMenu.s.prestige(false);
		Assert.Equal(300, Player.antimatter, 6);
		Assert.Equal(1000, Player.matter);
		Assert.Equal(3, Player.upgradePoints);
		Assert.Equal(30, Controller.s.chronoBuff);
		Assert.Equal(0, Controller.buildings[0].owned);
		// The implosion starts a 3600-second cooldown, during which the prestige button opens the
		// Instant offer.
		Assert.Equal(3600, PrestigeMenu.s.implodeCD);
		Run("call PrestigeMenu.prestigeNowBt");
		Assert.Equal(C.Offer.Instant, PlayAd.offer);
	}

	[Fact]
	public void ArtifactPricesAndSalvageRefund()
	{
		Start();
		Assert.Equal(1000, PrestigeMenu.GetArtifactPrice(0));
		Assert.Equal(105575.625, PrestigeMenu.GetArtifactPrice(2), 6);
		Artifact a = Controller.artifacts[C.A.Tap];
		a.unlock();
		a.upgrade();
		a.upgrade();
		// Each upgrade multiplies the price by 1.5: 10, then 15, then 22.5.
		Assert.Equal(10 * 1.5 * 1.5, a.price, 6);
		Assert.Equal(30, a.effect);
		PrestigeMenu.ownedArtifacts = 3;
		// With three owned, salvaging refunds 105575.625, the same as GetArtifactPrice(2).
		a.salvage(true);
		Assert.Equal(105575.625, Player.antimatter, 6);
		Controller.artifacts[C.A.Recov].unlock();
		Controller.artifacts[C.A.Recov].upgrade();
		Assert.Equal(1350, Controller.artifacts[C.A.Recov].effect, 3);
	}

	[Fact]
	public void TimeWarpRampsUpHoldsAndEnds()
	{
		Start();
		IdleReward.away = 4 * 3600;
		Run("call IdleReward.rewardOkBt");
		Assert.Equal(60, IdleReward.length);
		Assert.Equal(80, IdleReward.height, 3);
		Wait(7.5f);
		// Four hours away gives a warp of length 60 and height 80. The multiplier is 1 + 40 at 7.5
		// s, the full 81 at 30 s, and back to 1 after 62 s.
		Assert.Equal(41, IdleReward.mult, 0);
		Wait(22.5f);
		Assert.Equal(81, IdleReward.mult, 3);
		Wait(32);
		Assert.Equal(1, IdleReward.mult);
		Assert.False(IdleReward.s.speedBuff.activeSelf);
	}

	[Fact]
	public void DailyStreakIsLostAfter48Hours()
	{
		Start();
		DailyReward.rewardDay = 4;
		DailyReward.dailyRewardTime = DateTime.Now.AddHours(-30);
		// 30 hours since the last claim keeps day 4 and allows a claim, and 1 hour is too early.
		// 49 hours drops the streak to day 0, and day 7 pays 40.
		DailyReward.s.checkReady(false);
		Assert.Equal(4, DailyReward.rewardDay);
		Assert.True(DailyReward.s.claimBt.interactable);
		DailyReward.dailyRewardTime = DateTime.Now.AddHours(-1);
		DailyReward.s.checkReady(false);
		Assert.False(DailyReward.s.claimBt.interactable);
		DailyReward.dailyRewardTime = DateTime.Now.AddHours(-49);
		DailyReward.s.checkReady(false);
		Assert.Equal(0, DailyReward.rewardDay);
		DailyReward.rewardDay = 7;
		Player.darkmatter = 0;
		DailyReward.s.ClaimBt();
		Assert.Equal(40, Player.darkmatter);
	}

	[Fact]
	public void SaveRoundTripAndUnreadableSaveWiped()
	{
		Start();
		Player.matter = 1e6;
		Controller.buildings[0].buy(0, 12);
		Controller.upgrades[C.U.Speed].levelUp(3);
		Controller.artifacts[C.A.Luck].unlock();
		TapBuilding.owned = 7;
		DailyReward.rewardDay = 2;
		DailyReward.dailyRewardTime = DateTime.Now.AddHours(-30);
		SaveLoad.LocalSave();
		Player.matter = 0;
		TapBuilding.owned = 1;
		Start();
		// Owning 12 of building 0 reveals building 1, but not building 2, after the reload.
		Assert.Equal(12, Controller.buildings[0].owned);
		Assert.Equal(3, Controller.upgrades[C.U.Speed].level);
		Assert.True(Controller.artifacts[C.A.Luck].unlocked);
		Assert.Equal(1, PrestigeMenu.ownedArtifacts);
		Assert.Equal(7, TapBuilding.owned);
		Assert.Equal(2, DailyReward.rewardDay);
		Assert.True(Controller.s.buildingGOs[1].activeSelf);
		Assert.False(Controller.s.buildingGOs[2].activeSelf);

		// A save that can't be read is deleted on the next start, and the game asks to quit.
		PlayerPrefs.SetString("Save", Convert.ToBase64String(new byte[64]));
		Start();
		Assert.False(PlayerPrefs.HasKey("Save"));
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void OfferAcceptAndDenyBranches()
	{
		Start();
		Player.matterThisRun = 1e12;
		Run("call MenuControl.prestigeBtClick");
		Wait(0.1f);
		OfferPanel.s.openPanel(C.Offer.Confirm);
		// Denying the confirm leaves antimatter at 0, while denying the doubling still implodes
		// for the plain 100.
		Run("press OfferPanel.deny");
		Assert.Equal(0, Player.antimatter);
		OfferPanel.s.openPanel(C.Offer.TwiceAM);
		Run("press OfferPanel.deny");
		Assert.Equal(100, Player.antimatter, 6);
		OfferPanel.s.openPanel(C.Offer.Rate);
		Run("press OfferPanel.deny");
		// Denying the rate offer sets rateWaiter to 20, and accepting sets rated. With 5 dark
		// matter, the Instant offer's accept is disabled.
		Assert.Equal(20, OfferPanel.rateWaiter);
		OfferPanel.s.openPanel(C.Offer.Rate);
		Run("press OfferPanel.accept");
		Assert.True(Controller.rated);
		Player.darkmatter = 5;
		OfferPanel.s.openPanel(C.Offer.Instant);
		Assert.False(OfferPanel.s.accept.GetComponent<Button>().interactable);
		OfferPanel.s.openPanel(C.Offer.Speed);
		Run("press OfferPanel.accept");
		Assert.Equal(2, AbilityMenu.getSpeedBoost());
	}

	[Fact]
	public void NameMustHaveThreeToTwelveCharacters()
	{
		Start();
		Run("call NamePanel.EditNameBt");
		// Lengths 3 to 12 are accepted; 2 and 13 are not.
		foreach (var (name, ok) in new[] { ("ab", false), ("abc", true), ("abcdefghijkl", true), ("abcdefghijklm", false) })
		{
			NamePanel.s.nameField.text = name;
			NamePanel.s.OnValueChanged();
			Assert.Equal(ok, NamePanel.s.acceptBt.interactable);
		}
	}

	[Fact]
	public void StoreGrantsOnlyPaidPurchasesWithItsOwnReceipts()
	{
		Start();
		Player.adsRemoved = false;
		Run("call ShopMenu.BuyRemoveAdsBt");
		Assert.False(Player.adsRemoved);
		UnityPurchasing.PayNextPurchase();
		Run("call ShopMenu.BuyDoubleAntimatterBt");
		Assert.Equal(1, Player.doubleAntimatter);
		Wait(1.1f);
		UnityPurchasing.PayNextPurchase();
		Run("call ShopMenu.BuyRemoveAdsBt");
		Assert.True(Player.adsRemoved);
		Player.darkmatter = 0;
		// A receipt naming only the store is refused, so the forged dark matter pack grants
		// nothing.
		var forged = new Product { definition = new ProductDefinition { id = Shop.dm4Consumable }, receipt = "{\"Store\":\"GooglePlay\"}" };
		Get<Shop>("Shop").ProcessPurchase(new PurchaseEventArgs { purchasedProduct = forged });
		Assert.Equal(0, Player.darkmatter);
	}

	[Fact]
	public void CritAndMultiTapsAndTheColliderLimit()
	{
		Start();
		Controller.upgrades[C.U.TapCrit].effect = 100;
		Controller.upgrades[C.U.TapCritProd].effect = 50;
		AbilityMenu.multitapping = 2;
		Run("call CollisionSystem.TapBt");
		Assert.True(IngameMenu.s.didCrit);
		Wait(2);
		// TapCrit 100 makes the tap crit, and with the crit production and two multi-taps it pays
		// 7.5 after landing. With the collider limit at -1, the next tap pays its 7.5 at once.
		Assert.Equal(7.5, Player.matter, 6);
		CollisionSystem.s.colliderLimit = -1;
		Run("call CollisionSystem.TapBt");
		Assert.Equal(15, Player.matter, 6);
	}

	[Fact]
	public void MightyAndRapidEffects()
	{
		Start();
		Building b = Controller.buildings[0];
		b.owned = 1;
		Controller.upgrades[C.U.MightyDmg].effect = 100;
		b.isMighty = true;
		// MightyDmg 100 makes a mighty building produce 3 this time, and RapidDmg 100 cuts its
		// cycle to 2/3 of a second.
		Assert.Equal(3, b.getProdThisTime(), 6);
		Controller.artifacts[C.A.RapidDmg].effect = 100;
		b.isRapid = true;
		b.recalcTime();
		Assert.Equal(2 / 3.0, b.cd, 6);
		b.isMighty = b.isRapid = false;
		b.recalcTime();
		Controller.highestBought = 0;
		Controller.upgrades[C.U.Mighty].effect = 20;
		IngameMenu.s.UpdateIdlePerSecond();
		// Mighty 20 with highestBought 0 lifts the idle rate of one building 0 from the 0.5/s seen
		// in J03 to 0.7.
		Assert.Equal(0.7, IngameMenu.idlePerSecond, 3);
	}

	[Fact]
	public void FeedbackCodesChangeTheGameInsteadOfMailing()
	{
		Start();
		foreach (string code in new[] { "show fps", "spam ads", "resetmygame" })
		{
			Run("type Feedback.inputField " + code);
			Run("call Feedback.MailBt");
		}
		Assert.True(FPSOverlay.isActive);
		Assert.Equal(0, PlayAd.s.adDelay);
		Assert.False(Player.adsRemoved);
		Wait(0.1f);
		Assert.Contains("[GUI]", Printed);
	}
}
