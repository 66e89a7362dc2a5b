/*
 * Runs the prestige screen. While it is the current menu, Update ticks leveled artifacts, derives
 * the antimatter gain from this run's matter, and refreshes the implode button, cooldown label and
 * buy buttons. prestige turns that gain into antimatter with artifact and doubling multipliers,
 * sets the buffs, starts an hour-long cooldown, and rebuilds buildings, upgrades and tap state
 * through resetGame before saving. Buying an artifact spends a price that grows geometrically and
 * unlocks a random locked artifact. The static ownedArtifacts is also read by an achievement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrestigeMenu : MonoBehaviour
{
	public static PrestigeMenu s;
	public Text prestigeAntiMatterLb;
	public Text antiMatterGet;
	public GameObject decideBt;
	public RectTransform buildings;
	public Text upgradePoints;
	public Button buyArtifactBt;
	public ScrollRect artifactPanelRect;
	public Text antimatterbonusInfo;
	public ScrollRect divinePowerList;
	public static int ownedArtifacts;
	public const int ARTIFACTBASECOST = 1000;
	[HideInInspector]
	public float implodeCD;
	[Header("Implode region")]
	public Text implodeCDLb;
	public Button implodeBt;
	[Header("From other menus")]
	public Transform gravityContainer;
	public GameObject artifactPrice;
	public GameObject artifactCountTxt;
	/// <summary>
	/// Stays -1 until Update first runs on the prestige screen.
	/// </summary>
	public static double theoGet = -1;
	public static int tryingToSell = -1;

	void Awake()
	{
		s = this;
	}

	void Start()
	{
		CheckUpgradable();
		// The decide button stays locked until every artifact is owned; BuyArtifactBt unlocks it.
		if (ownedArtifacts < Constants.C.DIVINE_POWERS)
		{
			decideBt.GetComponent<Button>().interactable = false;
		}
		UpdateAntimatterBonus();
	}
	void Update()
	{
		implodeCD -= Time.deltaTime;
		if (MenuControl.s.curState == Constants.C.MenuStates.Prestige)
		{
			for (int i = 0; i < Constants.C.DIVINE_POWERS; i++)
				if (Controller.artifacts[i].level > 0)
					Controller.artifacts[i].tick();
			// Gain is (matterThisRun / 1e7)^0.4. For example, 1e9 matter gives 100^0.4, about
			// 6.31. Below 1e7 the gain is under 1 and imploding is disabled.
			theoGet = System.Math.Pow(Player.matterThisRun / 10000000, 0.4);
			antiMatterGet.text = Converter.Convert(System.Math.Max(0, theoGet)) + "(x" + (Player.doubleAntimatter + 1) + ")";
			if (theoGet < 1)
			{
				implodeCDLb.text = Constants.C.GetString("AMRequirement");
				implodeBt.interactable = false;
			}
			else
			{
				implodeBt.interactable = true;
				if (implodeCD <= 0)
					implodeCDLb.text = Constants.C.GetString("Ready");
				else
				{
					// Built from whole seconds; for example, 125.7 shows as "2:05".
					TimeSpan time = new System.TimeSpan(0, 0, (int)implodeCD);
					implodeCDLb.text = Constants.C.GetString("FreeImplosionInfo") + string.Format("{0}:{1:00}", (int)time.TotalMinutes, time.Seconds);
				}

			}
			prestigeAntiMatterLb.text = Converter.Convert(Player.antimatter);
			checkArtifacts();
			// Affordability is rechecked only on every tenth timer value, not every frame.
			if (Controller.timer % 10 == 0)
				CheckUpgradable();
		}
	}
	public void CheckUpgradable() {
		for (int i = 0; i < Constants.C.DIVINE_POWERS; i++) {
			Controller.artifacts[i].GO.buyBt.interactable = Player.antimatter >= Controller.artifacts[i].price;		
		}
	}
	public void prestige(bool doubled)
	{
		double gain = theoGet;
		// Anti is a percent bonus: an effect of 50 multiplies the gain by 1.5.
		gain *= (1 + Controller.artifacts[Constants.C.A.Anti].effect / 100);
		// Doubling adds one more multiplier step. With doubleAntimatter at 1, a normal implosion
		// gives ×2 and a doubled one ×3.
		if (doubled)
			gain *= (2 + Player.doubleAntimatter);
		else
			gain *= Player.doubleAntimatter + 1;
		Player.ChangeAntimatter(gain);
		Controller.s.chronoBuff = (int)Controller.artifacts[Constants.C.A.Chrono].effect;
		Controller.s.paradoxBuff = (int)Controller.artifacts[Constants.C.A.Paradox].effect;
		Player.collapsedAlltime++;
		// The cooldown is set before the reset and the save.
		implodeCD = 3600;
		resetGame();
		SaveLoad.LocalSave();
	}

	public void resetGame() {
		GoogleAds.s.TryToShowInterstitial(false);
		foreach (Transform g in gravityContainer)
		{
			// Keeps the child named CurrentCreation and destroys every other child.
			if (g.name != "CurrentCreation")
				Destroy(g.gameObject);
		}
		// The Recov and Preserv artifact effects set the starting matter and upgrade points after
		// a reset.
		Player.matter = Controller.artifacts[Constants.C.A.Recov].effect;
		Controller.highestBought = -1;
		// Covers all buildings; the building achievements read from the same array.
		for (int i = 0; i < Constants.C.COLLIDER; i++)
		{
			Controller.buildings[i].init(i);
			Controller.buildings[i].recalcTime();
			Controller.buildings[i].resetEffects();
			Controller.buildings[i].updateTxt();
		}
		Player.matterThisRun = 0;
		TapBuilding.owned = 1;
		TapBuilding.tapUpgrades = 0;
		TapBuilding.updateTapBuilding();
		for (int i = 0; i < Constants.C.UPGRADES; i++)
			Controller.upgrades[i].reset();
		Player.upgradePoints = (int)Controller.artifacts[Constants.C.A.Preserv].effect;
		upgradePoints.text = "Upgrades: " + Player.upgradePoints;
		IngameMenu.s.SetUpgradeBtInfo();
		IngameMenu.s.resetChoiceTxts();
		IngameMenu.upgrading = false;
		IngameMenu.s.resetChoiceTxts();
		IngameMenu.s.buildingsContainer.verticalNormalizedPosition = 1;
			if (Music.s.vibrationOn)
				Handheld.Vibrate();
	}
	void generateArtifact()
	{
		bool unlocked = false;
		// Keeps drawing random indices until it hits a locked artifact, so at least one must still
		// be locked.
		while (!unlocked)
		{
			int rand = UnityEngine.Random.Range(0, Constants.C.DIVINE_POWERS);
			if (!Controller.artifacts[rand].unlocked)
			{
				Controller.artifacts[rand].unlock();
				unlocked = true;
				StartCoroutine(GoToBottom());
			}
		}
		if (Music.s.vibrationOn)
			Handheld.Vibrate();
		checkArtifacts();
	}
	IEnumerator GoToBottom()
	{
		// Jumps to the bottom, then adds upward velocity for ten frames.
		artifactPanelRect.verticalNormalizedPosition = 0f;
		for (int i = 0; i < 10; i++)
		{
			artifactPanelRect.velocity += new Vector2(0, 70);
			yield return null;
		}
	}
	public void checkArtifacts()
	{
		if (ownedArtifacts == Constants.C.DIVINE_POWERS)
			buyArtifactBt.interactable = false;
		else
			buyArtifactBt.interactable = Player.antimatter >= GetArtifactPrice(ownedArtifacts);
	}
	public static double GetArtifactPrice(int owned)
	{
		// Price is 1000 × NEWARTIFACTCOSTINC^owned, so the first artifact costs 1000.
		return ARTIFACTBASECOST * System.Math.Pow(Constants.C.NEWARTIFACTCOSTINC, owned);
	}
	public void UpdateArtifactInfo()
	{
		if (ownedArtifacts == Constants.C.DIVINE_POWERS)
			artifactPrice.GetComponent<Text>().text = Constants.C.GetString("AllUnlocked");
		else
			artifactPrice.GetComponent<Text>().text = Converter.Convert(GetArtifactPrice(ownedArtifacts));
		artifactCountTxt.GetComponent<LocalizationParamsManager>().SetParameterValue("count", ownedArtifacts + "/" + Constants.C.DIVINE_POWERS, true);
	}
	public void prestigeNowBt()
	{
		// During the cooldown it offers an instant implosion; otherwise it asks for confirmation.
		if (implodeCD > 0)
			OfferPanel.s.openPanel(Constants.C.Offer.Instant);
		else
			OfferPanel.s.openPanel(Constants.C.Offer.Confirm);
	}
	public void BuyArtifactBt()
	{
		// Charged at the current count, before the increment.
		Player.ChangeAntimatter(-GetArtifactPrice(ownedArtifacts));
		ownedArtifacts++;
		UpdateArtifactInfo();
		generateArtifact();
		if (ownedArtifacts == Constants.C.DIVINE_POWERS)
			decideBt.GetComponent<Button>().interactable = true;
		SaveLoad.LocalSave();
		GoogleAds.s.TryToShowInterstitial(false);
	}
	public void Info1Bt()
	{
		Toast.s.CreateToast(Constants.C.GetString("Info1Bt"), 10);
	}
	public void Info2Bt()
	{
		Toast.s.CreateToast(Constants.C.GetString("Info2Bt"), 10);
	}
	public void Info3Bt()
	{
		Toast.s.CreateToast(Constants.C.GetString("Info3Bt"), 10);
	}
	public void UpdateAntimatterBonus()
	{
		// Shows the multiplier as a percent; for example, 1.25 becomes 25.
		antimatterbonusInfo.text = Constants.C.GetString("AntimatterBonusInfo").Replace("$", Converter.Convert(Player.GetBonusFromAntimatter() * 100 - 100));
	}
}
