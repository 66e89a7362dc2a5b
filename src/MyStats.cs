/*
 * Drives a stats panel that reads totals and crit values from Player and Controller. Awake stores
 * the instance in s. statsBt plays the show animation and fills the texts at once, and Close hides
 * the panel and stops refreshing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyStats : MonoBehaviour
{
	public static MyStats s;

	public Text 	colliderLvl, matterAlltimeVal, matterThisRunVal, antimatterAlltimeVal,
					totalProdVal, totalSpeedVal, totalCostVal,
					tapsAlltimeVal, tapCritVal, tapCritProdVal,
					colCritVal, colCritProdVal, timeCritVal, timeCritProdVal;

	public bool isShowing;

	private void Awake()
	{
		s = this;
	}

	/// <summary>
	/// While the panel is showing, it refreshes only on every tenth Controller.timer value.
	/// </summary>
	private void Update()
	{
		if (isShowing && Controller.timer % 10 == 0)
			Refresh();
	}

	private void Refresh()
	{
		colliderLvl.text = Constants.C.GetString("Stats ColliderSum") + " " + Controller.GetScore();
		matterAlltimeVal.text = Converter.Convert(Player.matterAlltime);
		matterThisRunVal.text = Converter.Convert(Player.matterThisRun);
		antimatterAlltimeVal.text = Converter.Convert(Player.antimatterAlltime);
    totalProdVal.text = Converter.Convert((Controller.upgrades[Constants.C.U.Prod].effect + Controller.artifacts[Constants.C.A.Prod].effect) * Player.GetAllProdBoni()) + "%";
    totalSpeedVal.text = Converter.Convert(Controller.upgrades[Constants.C.U.Speed].effect + Controller.artifacts[Constants.C.A.Speed].effect) + "%";
    totalCostVal.text = Converter.Convert(Controller.upgrades[Constants.C.U.Cost].effect + Controller.artifacts[Constants.C.A.Cost].effect) + "%";
    tapsAlltimeVal.text = Converter.Convert(Player.tapsAlltime);
    tapCritVal.text = Converter.Convert(Controller.s.GetTapCritChance()) + "%";
    // Damage is shown as the bonus plus 200 because Building applies crits as 2 + dmg/100: Mighty
    // multiplies output by it and Rapid divides cycle time by it.
    tapCritProdVal.text = Converter.Convert(Controller.s.GetTapCritDmg() + 200) + "%";
    colCritVal.text = Converter.Convert(Controller.s.GetMightyChance()) + "%";
    colCritProdVal.text = Converter.Convert(Controller.s.GetMightyDmg() + 200) + "%";
    timeCritVal.text = Converter.Convert(Controller.s.GetRapidChance()) + "%";
    timeCritProdVal.text = Converter.Convert(Controller.s.GetRapidDmg() + 200) + "%";
}

	public void statsBt()
	{
		isShowing = true;
		transform.GetComponent<Animator>().SetTrigger("show");
		Refresh();
    }

	public void Close()
	{
		isShowing = false;
		transform.GetComponent<Animator>().SetTrigger("hide");
	}
}
