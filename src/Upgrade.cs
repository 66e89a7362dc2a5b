/*
 * Models a levelled upgrade whose percent effect equals increase × level. build binds three child
 * texts and attaches the object to the upgrade list; load and levelUp update level and effect, and
 * SetText redraws the texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Upgrade
{
  public int id;
	[System.Xml.Serialization.XmlIgnore]
	public string buttonTxt, listTxt;
  public double level;
  public double increase, effect;
  [System.Xml.Serialization.XmlIgnore]
  public GameObject GO;
	[System.Xml.Serialization.XmlIgnore]
	private Text txt, lvl, value;
	private int index;

  public Upgrade(){}

  public Upgrade(int id, string effectTxt, string buttonTxt, string listTxt, double increase
  )
  {
    this.id = id;
		this.buttonTxt = effectTxt + Constants.C.GetString(buttonTxt);
		this.listTxt = Constants.C.GetString(listTxt);
    this.increase = increase;
    this.effect = 0;
  }

  public void build(int i)
  {
		this.index = i;
    // Children 1 to 3 must each carry a Text for name, level and value.
    txt = GO.transform.GetChild(1).GetComponent<Text>();
    lvl = GO.transform.GetChild(2).GetComponent<Text>();
    value = GO.transform.GetChild(3).GetComponent<Text>();
    GO.transform.SetParent(IngameMenu.s.upgradeList, false);
		SetText();
  }

	public void ChangeLanguage(string effectTxt, string buttonTxt, string listTxt)
	{
		this.buttonTxt = effectTxt + Constants.C.GetString(buttonTxt);
		this.listTxt = Constants.C.GetString(listTxt);
		txt.text = this.listTxt;
	}

  /// <summary>
  /// effect is added to rather than assigned, so this relies on effect being 0 beforehand, as it is
  /// after construction.
  /// </summary>
  public void load(Upgrade load)
  {
    this.level = load.level;
    effect += increase * level;
  }

  public void reset()
  {
    level = 0;
    effect = 0;
		SetText();
  }

  /// <summary>
  /// Example: level 3 with increase 5 has effect 15, and levelUp(2) raises it to 25.
  /// </summary>
  public void levelUp(int lvls)
  {
    level += lvls;
    effect += increase * lvls;
    SetText();
  }

	/// <summary>
	/// The Cost check uses index, the position passed to build, not id.
	/// </summary>
	private void SetText()
	{
		txt.text = listTxt;
		lvl.text = "Lvl. " + level;
		// The Cost upgrade shows a total starting from 100%; the others show only the bonus.
		if (index == Constants.C.U.Cost)
			value.text = (100 + effect) + "%";
		else
			value.text = effect + "%";
	}
}
