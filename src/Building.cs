/*
 * Models one producer tier selected by id. Its base production, cost and cycle time grow with id
 * through the tier constants, and the owned count, upgrades and artifact and upgrade effects scale
 * them. tick counts curCD down by a speed multiplier and calls produce at zero, which spawns a
 * collider or adds matter directly, then rerolls the Mighty and Rapid states that scale the next
 * output and cycle time. buy spends matter unit by unit, applies the Gift and Dual chances, grants
 * upgrade points, doubles production at milestones and reveals the next tier. show and
 * checkBuyable redraw the bound BuildingGO.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Building
{
    public int id;
	public string name;
	public int upgrades, owned, ownedAlltime;
	public bool isMighty, isRapid;

	/// <summary>
	/// prod, origProd, origCost and origCD come from init by id and are not saved; cd is the
	/// current full cycle and curCD the time left in it, and both are saved.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public double prod, origProd, origCost, origCD;
	public double cd, curCD;

	[System.Xml.Serialization.XmlIgnore]
	public BuildingGO GO;

	public const double BASECOST = 50;
	public const double COSTTIER = 8.7;
	public const double COSTTIERFAC = 2.4;
	public const double EXPCOSTINC = 1.05;
	public const double LINCOSTINC = 0.16;
	public const double BASETIME = 2;
	public const double BASETIMETIERBASE = 1.55;
	public const double PRODTIER = 8.25;
	public const double PRODTIERFAC = 1.3;
	public const double EXPPRODINC = 1.0215;

    private static Action<bool> atd;

    public Building(){}

	public Building(int id, string name)
	{
		this.id = id;
		this.name = name;
		init(id);
	}

	/// <summary>
	/// Tier growth by id: id 0 gives prod 1, cost 50 and a 2 s cycle; id 1 gives 9.55, 555 and 3.1
	/// s; id 2 gives about 117.7, 9112.5 and 4.8 s.
	/// </summary>
	public void init(int id)
	{
		owned = 0;
		upgrades = 0;
		prod = System.Math.Pow(PRODTIER+PRODTIERFAC*id, id);
		origProd = prod;
		origCost = BASECOST * System.Math.Pow(COSTTIER + COSTTIERFAC * id, id);
		cd = BASETIME * System.Math.Pow(BASETIMETIERBASE, id);
		origCD = cd;
		curCD = cd;
	}

	/// <summary>
	/// The click delegates capture the local copy i, so they keep this building's index.
	/// </summary>
	public void build()
	{
		GO.id = id;
		int i = id;
		GO.cost.GetComponent<Button>().onClick.AddListener(delegate{BuyBuildingBt(i);});
		GO.info.GetComponent<Button>().onClick.AddListener(delegate{InfoPanel.s.Show(i);});
		GO.image.GetComponent<Image>().sprite = Controller.s.colliderSprites[id];
		updateTxt();
	}

	/// <summary>
	/// curCD is restored before recalcTime, so a save with cd 0 has it rescaled from the init cycle
	/// to the recomputed one.
	/// </summary>
	public void load(Building load)
	{
		owned = load.owned;
		ownedAlltime = load.ownedAlltime;
		curCD = load.curCD;
		if (load.cd == 0)
			recalcTime();
		else
			cd = load.cd;
		upgrades = load.upgrades;
		isMighty = load.isMighty;
		isRapid = load.isRapid;
	}

	/// <summary>
	/// Only tiers up to one past the highest bought tick. Speed doubles for the ability and again
	/// for the chrono buff, then is multiplied by IdleReward.mult: with both active and mult 1, a 2
	/// s cycle ends in 0.5 s. produce runs on the frame after curCD reaches 0, because the check
	/// comes before the subtraction.
	/// </summary>
	public void tick()
	{
		if (id <= Controller.highestBought + 1)
		{
			if (owned > 0)
			{
				if (curCD <= 0)
					produce();
				double speed = (AbilityMenu.doubleSpeedTimer > 0 ? 2 : 1) * (Controller.s.chronoBuff > 0 ? 2 : 1) * IdleReward.mult;
				curCD -= speed * Time.deltaTime;

				// Cycles shorter than 0.1 s in real time show a full bar; for example, cd 0.3 at
				// speed 4 takes 0.075 s.
				if (cd / speed >= 0.1f)
				{
					if (curCD < 0)
						curCD = 0;
					// Bar width is the elapsed fraction: cd 2 with curCD 0.5 fills 75% of SLIDERW.
					GO.sliderFGTF.sizeDelta = new Vector2((float)(((cd - curCD) / cd) * Constants.C.SLIDERW), Constants.C.SLIDERH);
				}
				else
					GO.sliderFGTF.sizeDelta = new Vector2(Constants.C.SLIDERW, Constants.C.SLIDERH);
			}
			checkBuyable();
		}
	}
	/// <summary>
	/// Runs only on even Controller.timer values, refreshing the cost label and enabling the button
	/// only when matter covers calcCost for the current buy option.
	/// </summary>
	private void checkBuyable()
	{
		if (Controller.timer % 2 == 0)
		{
			double cost = calcCost();
			GO.cost.transform.GetComponentInChildren<Text>().text = Converter.Convert(cost);
			if (Player.matter >= cost)
				GO.GetComponentInChildren<Button>().interactable = true;
			else
				GO.GetComponentInChildren<Button>().interactable = false;
		}
	}

	/// <summary>
	/// curCD is reset first so the next cycle starts now. The output uses the Mighty state rolled
	/// at the previous production; the rolls below set up the next cycle, and currProd is
	/// recomputed so the texts show that next value.
	/// </summary>
	private void produce()
	{
		curCD = cd;
		double currProd = getProdThisTime();
		if (isMighty)
			Player.critColsAlltime++;
		if (isRapid)
			Player.rapidColsAlltime++;
		double mult = (AbilityMenu.doubleSpeedTimer > 0 ? 2 : 1) * (Controller.s.chronoBuff > 0 ? 2 : 1) * IdleReward.mult;

		// Effective cycles of 0.5 s or more spawn a collider carrying the output at a random spot;
		// faster ones add matter directly. For example, cd 1.6 at multiplier 4 takes 0.4 s.
		if (cd / mult >= 0.5f)
		{
			float x = (UnityEngine.Random.value - 0.5f) * Constants.C.XRANGE;
			int offset = IngameMenu.tapMaximized ? 430 : Constants.C.YPOS;
			int spawnY = IngameMenu.tapMaximized ? 880 : Constants.C.YRANGE;
			float y = offset + (UnityEngine.Random.value - 0.5f) * spawnY;
			CollisionSystem.s.CreateCollider(false, new Vector2(x, y), currProd, isRapid, isMighty, 1);
		}
		else
			Player.ChangeMatter(currProd);
		testMighty();
		testRapid();
		SetColors();
		currProd = getProdThisTime();
        GO.sliderTxt.text = Converter.Convert(currProd);
        GO.perSecText.text = Converter.Convert(currProd / cd) + "/s";
        GO.imageTF.localScale = new Vector3(1.1f, 1.1f, 1.1f);
    }

    private void SetColors()
    {
        if (isRapid && isMighty)
        {
            GO.sliderFGImg.color = new Color(0, 1, 1);
            GO.prod.GetComponent<Text>().color = new Color(0, 0.5f, 1);
            GO.time.GetComponent<Text>().color = new Color(0, 1, 0.5f);
        }
        else if (isRapid)
        {
            GO.sliderFGImg.color = new Color(0, 1, 0.5f);
            GO.prod.GetComponent<Text>().color = Color.white;
            GO.time.GetComponent<Text>().color = new Color(0, 1, 0.5f);
        }
        else if (isMighty)
        {
            GO.sliderFGImg.color = new Color(0, 0.5f, 1);
            GO.prod.GetComponent<Text>().color = new Color(0, 0.5f, 1);
            GO.time.GetComponent<Text>().color = Color.white;
        }
        else
        {
            GO.sliderFGImg.color = Color.white;
            GO.prod.GetComponent<Text>().color = Color.white;
            GO.time.GetComponent<Text>().color = Color.white;
        }
    }

	public void resetEffects()
	{
		GO.sliderFGImg.color = Constants.C.myOrange;
		isMighty = false;
		GO.prod.GetComponent<Text>().color = new Color(1, 1, 1);
		isRapid = false;
		GO.time.GetComponent<Text>().color = new Color(1, 1, 1);
		GO.sliderFGTF.sizeDelta = new Vector2(0, 0);
	}

	/// <summary>
	/// Range(0, 100) yields integers 0 to 99, so a chance of 25 succeeds on 25 of the 100 values,
	/// and 100 or more always succeeds.
	/// </summary>
	private void testMighty()
	{
		if (UnityEngine.Random.Range (0, 100) < Controller.s.GetMightyChance())
			isMighty = true;
		else
			isMighty = false;
		UpdateProdText();
	}

	public void UpdateProdText()
	{
		string prodText = Converter.Convert(getProdThisTime () / owned);
		GO.prod.GetComponent<Text>().text = Constants.C.GetString("ColliderProd") + ": " + prodText;
	}

	/// <summary>
	/// Rapid divides the cycle time, so cd is recalculated after each roll.
	/// </summary>
	private void testRapid()
	{
		if (UnityEngine.Random.Range (0, 100) < Controller.s.GetRapidChance())
			isRapid = true;
		else
			isRapid = false;
		recalcTime();
		UpdateTimeText();
	}

	public void UpdateTimeText()
	{
		string timeText = getTime(cd);
		GO.time.GetComponent<Text>().text = Constants.C.GetString("ColliderTime") + ": " + timeText;
	}

	/// <summary>
	/// Example: id 0 with 10 owned, no bonuses or upgrades and boosts of 1 gives 1.0215⁹ ≈ 1.211
	/// per unit, so getProdThisTime returns about 12.11.
	/// </summary>
	public double getProd()
	{
	    return prod * System.Math.Pow(EXPPRODINC,System.Math.Max(0,owned - 1)) * (1 + (Controller.upgrades[Constants.C.U.Prod].effect + Controller.artifacts[Constants.C.A.Prod].effect) / 100f) * System.Math.Pow(2, upgrades) * AbilityMenu.getProdBoost() * Player.GetAllProdBoni() * (Controller.s.paradoxBuff > 0 ? 2 : 1);
	}

	/// <summary>
	/// Mighty multiplies the batch by 2 plus MightyDmg percent, so 50 gives 2.5×.
	/// </summary>
	public double getProdThisTime()
	{
		if (isMighty)
			return getProd() * owned * (2 + Controller.s.GetMightyDmg()/100f);
		return getProd() * owned;
	}

	/// <summary>
	/// Returns the cost of the unit theoOwned places past the current count, and each discount
	/// divides separately. Example: id 0 with 10 owned costs 50 × 2.6 × 1.05¹⁰ ≈ 211.8.
	/// </summary>
	public double getCost(int theoOwned)
	{
		return origCost * (LINCOSTINC * (owned + theoOwned) + 1) * System.Math.Pow(EXPCOSTINC, (owned + theoOwned)) * (1d / (1d + Controller.artifacts[Constants.C.A.Cost].effect/100f)) * (1d / (1d + Controller.upgrades[Constants.C.U.Cost].effect/100d));
	}

	/// <summary>
	/// curCD is scaled by the ratio of the new cycle to the old one, which keeps the fraction done:
	/// going from cd 4 to 2 with curCD 3 leaves 1.5, so 75% still remains.
	/// </summary>
	public void recalcTime()
	{
		double oldCD = cd;
		cd = origCD / (1 + (Controller.upgrades[Constants.C.U.Speed].effect + Controller.artifacts[Constants.C.A.Speed].effect)/100f) / AbilityMenu.getSpeedBoost();
		if (isRapid)
			cd = cd / (2 + Controller.s.GetRapidDmg() / 100f);
		curCD *= cd / oldCD;
		if (curCD > cd)
			curCD = cd;
	}

	public void updateTxt()
	{
		if (id <= Controller.highestBought + 1)
			show();
		else
			hide();
	}

	/// <summary>
	/// Sums the next units' costs for the buy option. Max adds units greedily while the remaining
	/// matter affords them, always counting the first unit, and labels the button with that count.
	/// </summary>
	public double calcCost()
	{
		double price = getCost(0);
		if (IngameMenu.buyOption == Constants.C.BuyOption.Ten)
		{
			for (int i = 1; i < 10; i++)
				price += getCost(i);
		}
		else if (IngameMenu.buyOption == Constants.C.BuyOption.Hundred)
		{
			for (int i = 1; i < 100; i++)
				price += getCost(i);
		}
		else if (IngameMenu.buyOption == Constants.C.BuyOption.Max)
		{
			double allMatter = Player.matter - getCost(0);
			int i = 1;
			for (int j = 0; j < int.MaxValue; j++)
			{
				double p = getCost(i);
				if (allMatter >= p)
				{
					allMatter -= p;
					price += p;
					i++;
				}
				else
					break;
			}
			GO.costInfo.text = Constants.C.GetString("Buy") + " " + i;
		}
		return price;
	}

	/// <summary>
	/// Redraws the texts without activating the object; the cost turns orange when the next unit
	/// reaches an upgrade point. Level bar example: with a previous goal of 25, a next goal of 50
	/// and 30 owned, it fills 5/25 of LVLSLIDERW.
	/// </summary>
	private void show()
	{
		GO.nameGO.text = name + ":  " + owned;
		if (owned == 0)
			GO.prod.GetComponent<Text>().text = Constants.C.GetString("ColliderProd") + ": " + (Converter.Convert(getProd ()));
		else
		{
			string prodText = Converter.Convert(getProdThisTime () / owned);
			GO.prod.GetComponent<Text>().text = Constants.C.GetString("ColliderProd") + ": " + prodText;
		}
		string timeText = getTime(cd);
		GO.time.GetComponent<Text>().text = Constants.C.GetString("ColliderTime") + ": " + timeText;
		double currProd = getProdThisTime();
        GO.sliderTxt.text = Converter.Convert(currProd);
        GO.perSecText.text = Converter.Convert(currProd / cd) + "/s";
		GO.cost.GetComponentInChildren<Text>().text = Converter.Convert(calcCost());
		GO.info.GetComponent<Button>().interactable = true;
		if (Constants.C.upgradePointList.Contains(owned + 1))
            GO.cost.transform.Find("Foreground").GetComponent<Image>().color = Constants.C.myOrange;
        else
            GO.cost.transform.Find("Foreground").GetComponent<Image>().color = Color.white;
        GO.lvlSlider.transform.Find("Foreground").GetComponent<RectTransform>().sizeDelta = new Vector2((owned - Controller.findExistingGoal(owned)) / (float)(Controller.findNextGoal(owned) - Controller.findExistingGoal(owned)) * Constants.C.LVLSLIDERW, Constants.C.LVLSLIDERH);
		GO.lvlSliderTxt.text = "Upgrade\n" + owned + "/" + Controller.findNextGoal(owned);
		SetColors ();
	}

	private void hide()
	{
		GO.gameObject.SetActive(false);
	}

	/// <summary>
	/// Example: 3725.456 s reads "1h 2m 5.46s". Zero days, hours or minutes are left out, and
	/// seconds keep two decimals.
	/// </summary>
	private string getTime(double secs)
	{
		int days = (int)secs / 86400;
		int hours = ((int)secs - (86400 * days)) / 3600;
		int minutes = ((int)secs - (86400 * days) - (3600 * hours)) / 60;
		double seconds = System.Math.Round((secs - (86400 * days) - (3600 * hours) - (60 * minutes))*100f)/100f;
		string s = string.Empty;
		if (days > 0)
			s += days + "d ";
		if (hours > 0)
			s += hours + "h ";
		if (minutes > 0)
			s += minutes + "m ";
		s += seconds + "s";
		return s;
	}

	/// <summary>
	/// Max passes int.MaxValue and relies on buy stopping at the first unaffordable unit.
	/// </summary>
	public void BuyBuildingBt(int i)
	{
		if (IngameMenu.buyOption == Constants.C.BuyOption.One)
			Controller.buildings[i].buy(i, 1);
		else if (IngameMenu.buyOption == Constants.C.BuyOption.Ten)
			Controller.buildings[i].buy(i, 10);
		else if (IngameMenu.buyOption == Constants.C.BuyOption.Hundred)
			Controller.buildings[i].buy(i, 100);
		else
			Controller.buildings[i].buy(i, int.MaxValue);
	}

	/// <summary>
	/// Pays unit by unit at the current getCost(0), so each unit, including Dual's free one, raises
	/// the next price. Upgrade points are reported once after the loop. The first purchase of the
	/// highest tier reveals the next tier, and Mighty and Rapid are rerolled.
	/// </summary>
	public void buy(int i, int amount)
	{
		int upgradePoints = 0;
		while (amount > 0)
		{
			amount--;
			double p = getCost(0);
			if (Player.matter >= p)
			{
				Player.matter -= p;
				// The Gift chance refunds the unit's cost, making that purchase free.
				if (UnityEngine.Random.Range(0, 100) < Controller.artifacts[Constants.C.A.Gift].effect)
					Player.matter += p;
				upgradePoints = increaseOwned(upgradePoints);
				// The Dual chance grants an extra unit for the same purchase.
				if (UnityEngine.Random.Range(0, 100) < Controller.artifacts[Constants.C.A.Dual].effect)
					upgradePoints = increaseOwned(upgradePoints);
			}
			else
				break;
		}
		if (upgradePoints > 0)
			IngameMenu.s.changeUpgradePoints(upgradePoints);
		// Only a bought unit reveals the next building.
		if (i > Controller.highestBought && owned > 0)
		{
			Controller.highestBought = i;
			// The next building is revealed only if it exists.
			if (Constants.C.COLLIDER > i + 1)
			{
				IngameMenu.s.currentCreation.sprite = Controller.s.colliderSprites[Controller.highestBought + 1];
				Controller.buildings[i + 1].GO.gameObject.SetActive(true);
				Controller.s.buildingGOs[i+1].GetComponent<BuildingGO>().image.GetComponent<Image>().color = Color.white;
				Controller.buildings[i + 1].show();
				Controller.s.StartCoroutine(GoToBottom());
				Controller.achievs[i+2].GO.SetActive(true);
				// The new-collider notice and the platform achievement report happen only the
				// first time a tier is passed.
				if (i > Controller.highestEverBought)
				{
					Controller.highestEverBought++;
					IngameMenu.s.ShowNewCollider(i);
					Social.ReportProgress(Controller.GPGAchievements[i], 100, success => {});
				}
			}
			testMighty();
			testRapid();
			SetColors();
		}
		checkBuyable();
		show();
	}

	/// <summary>
	/// Upgrade points and production doublings are checked separately: checkUpgradePoint grants a
	/// point, while upgradePointList adds an upgrade and refreshes the cycle and texts.
	/// </summary>
	private int increaseOwned(int ups)
	{
		owned++;
		ownedAlltime++;
		if (Controller.checkUpgradePoint(owned))
			ups++;
		if (Constants.C.upgradePointList.Contains(owned))
		{
			upgrades++;
			recalcTime();
			updateTxt();
		}
		return ups;
	}

	/// <summary>
	/// Adds 70 upward velocity to the building list on each of 20 frames.
	/// </summary>
	private IEnumerator GoToBottom()
	{
		for (int i = 0; i < 20; i++)
		{
			IngameMenu.s.buildingsContainer.velocity += new Vector2(0, 70);
			yield return 0;
		}
	}
}
