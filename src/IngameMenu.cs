/*
 * Runs the in-game screen through a singleton that Awake assigns. Update refreshes the matter
 * labels while the buildings or upgrades menu is open. FixedUpdate keeps a 50-slot rolling total
 * of tap income keyed on Controller.timer, refreshes idle income and the ad gem every fifth tick,
 * and collapses the tap slider. Tap and AutoTap produce tap income, and changeUpgradePoints,
 * ActivateUpgrade and upgradeSelectionBt run a spend-then-pick flow over three random upgrade
 * choices held in static state. Other handlers cycle the buy and upgrade multipliers, open ad
 * offers, play the new-collider overlay and slide the panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class IngameMenu : MonoBehaviour {
	//Circular root
	public static IngameMenu s;
	public static Constants.C.BuyOption buyOption = Constants.C.BuyOption.One;
	public static Constants.C.UpgradeOption upgradeOption = Constants.C.UpgradeOption.One;

	//Baseline Building
	public GameObject tapBuilding;
	public GameObject particlePrefab;
	/// <summary>
	/// Expected matter per second from buildings. UpdateIdlePerSecond sets it, and FixedUpdate adds
	/// it to the tap rate for the total label.
	/// </summary>
	public static double idlePerSecond = 0;

	//UI
	public GameObject upgradeBtInfo;
	public Button upgrade1Bt;
	public Button upgrade2Bt;
	public Button upgrade3Bt;
	public GameObject loginBt;
	public GameObject gem;
	public GameObject buildingsPanel;
	public GameObject upgradesPanel;
	public GameObject gravityContainer;
	public GameObject particlesContainer;
	public Text matterLb;
	public Text darkmatterLb;
	public Text totalPerSecLb;
	public Text rankInfo;
	public Text upgradePointsLb;
	public Image currentCreation;
	public Text option1Txt;
	public Text option2Txt;
	public Text option3Txt;

	public ParticleSystem backgroundParticles;
	public GameObject BuyOptionBt;
	public GameObject UpgradeOptionBt;
	[HideInInspector]
    public bool didCrit = false;

	//Collider UI
	public GameObject tapSliderFG;
	public GameObject tapProdLb;
	/// <summary>
	/// Ring buffer of tap income. Tap adds into slot timer % 50 and FixedUpdate clears the next
	/// slot each step, so the sum of all 50 slots covers the most recent 50 timer values.
	/// </summary>
	public static double[] tapgainArray = new double[50];
	public Button tapBuyBt;
	public Text tapPerSecTxt;

	public GameObject overlay;
	public GameObject topNewCol;
	public GameObject botNewCol;
	public GameObject newCol;
	public GameObject newColParticles;
	public GameObject newColName;
	
	public ScrollRect buildingsContainer;

	public Transform upgradeList;

    /// <summary>
    /// Counts FixedUpdate steps since the last Tap; at 10 the tap slider is collapsed.
    /// </summary>
    private int lastTapTicks = 0;
	public static double lastTap = 0;
	/// <summary>
	/// True from the moment ActivateUpgrade spends points until one of the three options is picked.
	/// While it is set, checkUpgradeActivatable leaves the middle button alone and
	/// upgradeSelectionBt treats index 1 as a pick.
	/// </summary>
	public static bool upgrading = false;
	/// <summary>
	/// Upgrade indices from 0 to 8 offered on the three buttons; each is -1 until the first roll.
	/// </summary>
	public static int[] choices = new int[]{-1, -1, -1};
	public static int upgradeRemainer = 1;

	[HideInInspector]
	public int worldRank = -1;

	public static bool tapMaximized = false;
	private static double tapgain = 0;
	private float particleSpawnWidth;

	private void Awake () {
		s = this;
		
		//Initializing Tap Average
		for (int i = 0; i < 50; ++i) {
			tapgainArray[i] = 0;
		}
		
		resetChoiceTxts();
	}
	
	private void Start() {
		// Spawn width scales with the camera aspect: 1920 times 0.5625 gives 1080. The height of
		// 620 matches the unmaximized layout that downBt restores.
		particleSpawnWidth = 1920 * Camera.main.aspect;
		ParticleSystem.ShapeModule sm = backgroundParticles.shape;
		sm.scale = new Vector3(particleSpawnWidth, 620, 1);
		if (!HomeMenu.effectsOn) { backgroundParticles.Stop(); }
	}
	
	private void Update() {
		if (MenuControl.s.curState == Constants.C.MenuStates.Buildings || MenuControl.s.curState == Constants.C.MenuStates.Upgrades) {
			matterLb.text = Converter.Convert(Player.matter);
			darkmatterLb.text = Converter.Convert(Player.darkmatter);
			
			tapBuyBt.interactable = Player.matter >= TapBuilding.calcTapCost();
		}
	}
	
	private void FixedUpdate() {
		//Calculate Tap
		tapgainArray[(Controller.timer + 1) % 50] = 0;

		if (MenuControl.s.curState == Constants.C.MenuStates.Buildings || MenuControl.s.curState == Constants.C.MenuStates.Upgrades) {
			if (Controller.timer % 5 == 0) {
				UpdateIdlePerSecond();

				// The gem comes back only after its cooldown has run out and an ad from either
				// provider is ready.
				if (!gem.GetComponent<Button>().interactable && PlayAd.adCooldown <=0f) {
					if (Advertisement.IsReady() || GoogleAds.s.interstitialAd.IsLoaded()) {
						SetGem(true);
					}
				}
			}
			
			tapgain = 0;
			//Sum up all that was tapped in last second
			for (int i = 0; i < 50; ++ i) {
				tapgain += tapgainArray[i];
			}
			
			if (Controller.timer % 5 == 0 ) {
				tapPerSecTxt.text = Converter.Convert(tapgain) + "/s";
				totalPerSecLb.text = Converter.Convert(idlePerSecond + tapgain) + "/s";
			}
			
			lastTapTicks++;
			// After 10 steps without a tap the slider empties and the label returns to white,
			// which drops any crit tint.
			if (lastTapTicks >= 10) {
				tapSliderFG.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
				tapProdLb.GetComponent<Text>().color = Color.white;
			}
		}
		
		// Every 1500 timer values, offset by 500, the leaderboard coroutine starts, but only if
		// Play Games is signed in.
		if (Controller.timer % 1500 == 500) {
			if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
				StartCoroutine(Database.s.Leaderboard());
			}
		}
	}

	public void UpdateIdlePerSecond() {
		//Calculate Idle Production + Mighty Stats
		double idleUpdate = 0;
		// Chances arrive as percentages and are capped at 1. Strengths are 2 plus the bonus
		// percent over 100, so a bonus of 100 gives a strength of 3.
		double mightyChance = Mathf.Min(1, (float)(Controller.s.GetMightyChance() / 100));
		double mightyStrength = 2 + Controller.s.GetMightyDmg() / 100;
		double rapidChance = Mathf.Min(1, (float)(Controller.s.GetRapidChance() / 100));
		double rapidStrength = 2 + Controller.s.GetRapidDmg() / 100;
		for (int i = 0; i <= Controller.highestBought; ++i) {
			// Each building from index 0 up to highestBought adds its production times its owned
			// count, divided by its cd.
			idleUpdate += Controller.buildings[i].getProd() * Controller.buildings[i].owned / Controller.buildings[i].cd;
		}
		// This is an expected-value blend: a fraction p of the output is multiplied by the
		// strength. With p = 0.25 and strength 3 the factor is 0.75 + 0.75 = 1.5. The rapid blend
		// then multiplies on top of the mighty one.
		idleUpdate = (1 - mightyChance) * idleUpdate + mightyChance * idleUpdate * mightyStrength;
		idlePerSecond = (1 - rapidChance) * idleUpdate + rapidChance * idleUpdate * rapidStrength;
	}

	public IEnumerator AutoTap() {
		while (true) {
			float x = (Random.value - 0.5f) * Constants.C.XRANGE;
			float y = Constants.C.YPOS + (Random.value - 0.5f) * Constants.C.YRANGE;
			Vector2 pos = new Vector2(x, y);
			double worth = Tap(true);
			// Past the collider limit, the worth goes straight to matter instead of spawning
			// another collider.
			if (CollisionSystem.s.activeColliders > CollisionSystem.s.colliderLimit) {
				Player.ChangeMatter(worth);
			} else {
				CollisionSystem.s.CreateCollider(true, pos, worth, false, didCrit, 1);
			}
			// The delay shrinks as AbilityMenu.autotapping grows; at 3 the loop taps every 0.33
			// seconds.
			yield return new WaitForSeconds(0.99f / AbilityMenu.autotapping);
		}
	}

	/// <summary>
	/// Computes one tap's worth and updates the slider, crit colors, label, lifetime counters and
	/// dark matter roll. It records the worth in the ring buffer and returns it, so the caller can
	/// turn it into a collider or matter. Auto taps skip the lifetime tap count but still count
	/// crits.
	/// </summary>
	public double Tap(bool auto) {
		if (!auto) {
			Player.tapsAlltime += 1;
		}

		double tapClickGain = TapBuilding.getProd();
		tapSliderFG.GetComponent<RectTransform>().sizeDelta = new Vector2(Constants.C.SLIDERW, Constants.C.SLIDERH);
		lastTapTicks = 0;

		//Crit?
		if (Random.Range(0, 100) < Controller.s.GetTapCritChance()) {
			didCrit = true;
			tapClickGain *= 2 + Controller.s.GetTapCritDmg() / 100;
			tapSliderFG.GetComponent<Image>().color = new Color(0, 0.5f, 1f);
			tapProdLb.GetComponent<Text>().color = new Color(0, 0.5f, 1f);
			Player.critTapsAlltime++;
		} else {
			didCrit = false;
			tapSliderFG.GetComponent<Image>().color = Color.white;
			tapProdLb.GetComponent<Text>().color = Color.white;
		}
		tapProdLb.GetComponent<Text>().text = Constants.C.GetString("ColliderProd") + ": " + Converter.Convert(tapClickGain);
		//Rare DarkMatter gain
		if (Random.Range(0, (int)(3600 / (1 + Controller.artifacts[Constants.C.A.Luck].effect / 100))) == 0) {
			Player.ChangeDarkMatter(1);
		}
		tapgainArray[Controller.timer % 50] += tapClickGain;
		return tapClickGain;
	}
	
	public void changeUpgradePoints(int add) {
		if (add > 0) {
			// Each gained point may, by the Improv percent chance, give one extra; the loop
			// counts the original amount only, so extras do not chain.
			for (int i = add; i > 0; --i) {
				if (Controller.artifacts[Constants.C.A.Improv].effect > Random.Range(0, 100)) {
					++ add;
				}
			}
			if (Music.s.vibrationOn) {Handheld.Vibrate();}
		}
		// Negative amounts spend points. They skip the bonus roll, the vibration and the lifetime
		// total, but still refresh the badge and the middle button.
		Player.upgradePoints += add;

		if (add > 0) {
			Player.upgradePointsAlltime += add;
		}
		upgradePointsLb.text = "Upgrades: " + Player.upgradePoints;
		SetUpgradeBtInfo();
		checkUpgradeActivatable();
	}

	public void SetUpgradeBtInfo() {
		if (Player.upgradePoints > 0) {
			upgradeBtInfo.SetActive(true);
			// The badge is capped at 99+ and hidden when no points remain.
			if (Player.upgradePoints > 99) {
				upgradeBtInfo.GetComponentInChildren<Text>().text = "99+";
			} else {
				upgradeBtInfo.GetComponentInChildren<Text>().text = "" + Player.upgradePoints;
			}
		} else {
			upgradeBtInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Puts the choice buttons back to their idle look with all three disabled. Then
	/// checkUpgradeActivatable may re-enable the middle one if enough points remain.
	/// </summary>
	public void resetChoiceTxts() {
		upgrade1Bt.GetComponentInChildren<Text>().text = "-";
		upgrade2Bt.GetComponentInChildren<Text>().text = Constants.C.GetString("UnlockUps");
		upgrade3Bt.GetComponentInChildren<Text>().text = "-";
		upgrade1Bt.GetComponent<Button>().interactable = false;
		upgrade2Bt.GetComponent<Button>().interactable = false;
		upgrade3Bt.GetComponent<Button>().interactable = false;
		checkUpgradeActivatable();
	}

	public void ActivateUpgrade() {
		upgrade1Bt.GetComponent<Button>().interactable = true;
		upgrade2Bt.GetComponent<Button>().interactable = true;
		upgrade3Bt.GetComponent<Button>().interactable = true;
		// Set before spending, so the checkUpgradeActivatable call inside changeUpgradePoints
		// leaves the freshly enabled buttons untouched.
		upgrading = true;
		if (upgradeOption == Constants.C.UpgradeOption.One) {
			upgradeRemainer = 1;
			changeUpgradePoints(-1);
		} else if (upgradeOption == Constants.C.UpgradeOption.Five) {
			upgradeRemainer = 5;
			changeUpgradePoints(-5);
		} else if (upgradeOption == Constants.C.UpgradeOption.Twentyfive) {
			upgradeRemainer = 25;
			changeUpgradePoints(-25);
		} else if (upgradeOption == Constants.C.UpgradeOption.Max){
			// Max spends every point, so all levels go into the single upgrade picked next.
			upgradeRemainer = Player.upgradePoints;
			changeUpgradePoints(-Player.upgradePoints);
		}
		
		// Draws three distinct indices from 0 to 8 without replacement, removing each pick from
		// the pool.
		List<int> unpicked = new List<int>(){0, 1, 2, 3, 4, 5, 6, 7, 8};
		for (int i = 0; i < 3; ++i) {
			choices[i] = unpicked[Random.Range(0, unpicked.Count)];
			unpicked.Remove(choices[i]);
			if (i == 0) {
				option1Txt.text = Controller.upgrades[choices[i]].buttonTxt;
			} else if (i == 1) {
				option2Txt.text = Controller.upgrades[choices[i]].buttonTxt;
			} else {
				option3Txt.text = Controller.upgrades[choices[i]].buttonTxt;
			}
		}
		
		SaveLoad.LocalSave();
	}

	public void SetGem(bool state) {
		gem.GetComponent<Image>().enabled = state;
		gem.GetComponent<Animator>().SetBool("show", state);
		gem.GetComponent<Button>().interactable = state;
		gem.GetComponent<Image>().raycastTarget = state;
	}

	public void gemBt() {
		SetGem(false);
		if (Player.adsRemoved) {
			// The cooldown is adDelay plus an integer from -30 to 29. Players who removed ads wait
			// 50 more.
			PlayAd.adCooldown = PlayAd.s.adDelay + 50 + UnityEngine.Random.Range(-30, 30);
		} else {
			PlayAd.adCooldown = PlayAd.s.adDelay + UnityEngine.Random.Range(-30, 30);
		}

		// The rating offer takes priority once the game is unrated, this run has passed 100000
		// matter and the rate waiter has run out. Otherwise one of five offers is picked with
		// equal odds.
		if (!Controller.rated && Player.matterThisRun > 100000 && OfferPanel.rateWaiter <= 0) {
			OfferPanel.s.openPanel(Constants.C.Offer.Rate);
		} else {
			int r = Random.Range(0, 5);
			if ( r == 0) {
				OfferPanel.s.openPanel(Constants.C.Offer.DarkMatter);
			} else if ( r == 1) {
				OfferPanel.s.openPanel(Constants.C.Offer.Matter);
			} else if ( r == 2) {
				OfferPanel.s.openPanel(Constants.C.Offer.Speed);
			} else if ( r == 3) {
				OfferPanel.s.openPanel(Constants.C.Offer.Prod);
			} else {
				OfferPanel.s.openPanel(Constants.C.Offer.Tap);
			}
		}
	}

	/// <summary>
	/// Cycles One, Ten, Hundred, Max and back to One, updating the cost labels of buildings below
	/// COLLIDER and of the tap building. The Max step changes only the toggle label. Every building
	/// text and the tap building are refreshed afterwards.
	/// </summary>
	public void ChangeBuyBt() {
		if (buyOption == Constants.C.BuyOption.One) {
			buyOption = Constants.C.BuyOption.Ten;
			BuyOptionBt.GetComponentInChildren<Text>().text = "X10";
			for (int i = 0; i < Constants.C.COLLIDER; ++i) {
				Controller.s.buildingGOs[i].GetComponent<BuildingGO>().costInfo.text = Constants.C.GetString("Buy") + " 10";
			}
			TapBuilding.s.buyInfoLb.text = Constants.C.GetString("Buy") + " 10";
		} else if (buyOption == Constants.C.BuyOption.Ten) {
			buyOption = Constants.C.BuyOption.Hundred;
			BuyOptionBt.GetComponentInChildren<Text>().text = "X100";
			for (int i = 0; i < Constants.C.COLLIDER; ++i) {
				Controller.s.buildingGOs[i].GetComponent<BuildingGO>().costInfo.text = Constants.C.GetString("Buy") + " 100";
			}
			TapBuilding.s.buyInfoLb.text = Constants.C.GetString("Buy") + " 100";
		} else if (buyOption == Constants.C.BuyOption.Hundred) {
			buyOption = Constants.C.BuyOption.Max;
			BuyOptionBt.GetComponentInChildren<Text>().text = "MAX";
		} else {
			buyOption = Constants.C.BuyOption.One;
			BuyOptionBt.GetComponentInChildren<Text>().text = "X1";
			for (int i = 0; i < Constants.C.COLLIDER; ++i) {
				Controller.s.buildingGOs[i].GetComponent<BuildingGO>().costInfo.text = Constants.C.GetString("Buy");
			}
			TapBuilding.s.buyInfoLb.text = Constants.C.GetString("Buy");
		}
		
		for (int i = 0; i < Constants.C.COLLIDER; ++i) {
			Controller.buildings[i].updateTxt();
		}
		TapBuilding.updateTapBuilding();
	}

	/// <summary>
	/// Cycles One, Five, Twentyfive, Max and back to One, then rechecks whether the middle button
	/// can be used.
	/// </summary>
	public void ChangeUpgradeBt() {
		if (upgradeOption == Constants.C.UpgradeOption.One) {
			upgradeOption = Constants.C.UpgradeOption.Five;
			UpgradeOptionBt.GetComponentInChildren<Text>().text = "X5";
		} else if (upgradeOption == Constants.C.UpgradeOption.Five) {
			upgradeOption = Constants.C.UpgradeOption.Twentyfive;
			UpgradeOptionBt.GetComponentInChildren<Text>().text = "X25";
		} else if (upgradeOption == Constants.C.UpgradeOption.Twentyfive) {
			upgradeOption = Constants.C.UpgradeOption.Max;
			UpgradeOptionBt.GetComponentInChildren<Text>().text = "MAX";
		} else if (upgradeOption == Constants.C.UpgradeOption.Max){
			upgradeOption = Constants.C.UpgradeOption.One;
			UpgradeOptionBt.GetComponentInChildren<Text>().text = "X1";
		}

		checkUpgradeActivatable();
	}

	/// <summary>
	/// The sprite list needs an entry at i+1. The current collider fills the top and bottom images,
	/// the next one fills the reveal, and its name comes from the Coll key for i+1.
	/// </summary>
	public void ShowNewCollider(int i) {
		topNewCol.GetComponent<Image>().sprite = Controller.s.colliderSprites[i];
		botNewCol.GetComponent<Image>().sprite = Controller.s.colliderSprites[i];
		newCol.GetComponent<Image>().sprite = Controller.s.colliderSprites[i+1];
		newColName.GetComponent<Text>().text = Constants.C.GetString("Coll" + (i+1));
		overlay.SetActive(true);
		overlay.GetComponent<Animator>().SetTrigger("Start");

		StartCoroutine(NewColHandle());
	}

	IEnumerator NewColHandle() {
		// Holds back the particles and success sound for 1.5 seconds after the overlay starts.
		yield return new WaitForSeconds(1.5f);
		newColParticles.GetComponent<ParticleSystem>().Play();
		Music.s.PlaySuccess();
	}

	public void NewColUnlockBt() {
		overlay.GetComponent<Animator>().SetTrigger("End");
		overlay.SetActive(false);
	}

	public void checkUpgradeActivatable() {
		if (!upgrading) {
			// The middle button needs 1, 5 or 25 points to match the option. Max needs only 1,
			// because it spends whatever points there are.
			if (upgradeOption == Constants.C.UpgradeOption.One || upgradeOption == Constants.C.UpgradeOption.Max) {
				upgrade2Bt.GetComponent<Button>().interactable = Player.upgradePoints > 0;
			} else if (upgradeOption == Constants.C.UpgradeOption.Five) {
				upgrade2Bt.GetComponent<Button>().interactable = Player.upgradePoints >= 5;
			} else if (upgradeOption == Constants.C.UpgradeOption.Twentyfive) {
				upgrade2Bt.GetComponent<Button>().interactable = Player.upgradePoints >= 25;
			}
		}
	}
	
	public void upgradeSelectionBt(int k) {
		// k is the button index from 0 to 2. The middle button starts a roll when no upgrade is
		// pending; otherwise it picks like the others.
		if (k == 1 && !upgrading) {
			ActivateUpgrade();
		} else {
			int u = choices[k];
			Controller.upgrades[u].levelUp(upgradeRemainer);
			
			Controller.upgrades[u].GO.GetComponent<Animator>().SetTrigger("Flash");
			//check if need to recalc stuff due to upgrades
			if (u == Constants.C.U.Prod || u == Constants.C.U.Cost) {
				TapBuilding.updateTapBuilding();
			} else if (u == Constants.C.U.Speed) {
				foreach (Building b in Controller.buildings) {
					b.recalcTime();
				}
			}
			foreach (Building b in Controller.buildings) {
				b.updateTxt();
			}

			// Cleared before resetChoiceTxts, so that its point check can re-enable the middle
			// button.
			upgrading = false;
			resetChoiceTxts();
		}
	}

	public void downBt() {
		// Each toggle moves the particle system 190 down or up and sets the spawn height to 1000
		// or 620, so two toggles return it to where it started.
		tapMaximized = ! tapMaximized;
		if (tapMaximized) {
			//Buildings go down, panel up
			buildingsPanel.GetComponent<Animator>().SetTrigger("down");
			upgradesPanel.GetComponent<Animator>().SetTrigger("down");
			gravityContainer.GetComponent<Animator>().SetTrigger("down");
			ParticleSystem.ShapeModule sm = backgroundParticles.shape;
			sm.scale = new Vector3(particleSpawnWidth, 1000, 1);
			backgroundParticles.transform.Translate(new Vector2(0, -190));
		} else {
			//Buildings go up, panel down
			buildingsPanel.GetComponent<Animator>().SetTrigger("up");
			upgradesPanel.GetComponent<Animator>().SetTrigger("up");
			gravityContainer.GetComponent<Animator>().SetTrigger("up");
			ParticleSystem.ShapeModule sm = backgroundParticles.shape;
			sm.scale = new Vector3(particleSpawnWidth, 620, 1);
			backgroundParticles.transform.Translate(new Vector2(0, 190));
		}
	}

	public void TutorialBtClick() {
		TutorialPanel.s.Open();
	}

	public void LoginBt () {
		Controller.s.MyAuthenticate();
	}
}
