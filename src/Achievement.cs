/*
 * Tracks one achievement with several tiers: required holds each tier's threshold and reward the
 * matching dark matter payout, both indexed by collected. Only id, progress, collected and
 * notified are written to XML, and load copies the last three into an instance already built with
 * its name and tiers. updateProgress picks a lifetime counter by id, refreshes the label and calls
 * checkAvail, which enables the Reward button once the current threshold is met. CollectBt pays
 * the tier and advances collected. build must run first, because it parents GO and wires the
 * button the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Achievement
{
	public int id;
	[XmlIgnore]
	public string name;
	[XmlIgnore]
	public string description;
	[XmlIgnore]
	public List<double> required;
	[XmlIgnore]
	public List<int> reward;
	public double progress;
	/// <summary>
	/// Number of tiers paid out so far, used as the index into required and reward. It equals
	/// required.Count once every tier is taken.
	/// </summary>
	public int collected;
	public bool notified;
	[XmlIgnore]
	public GameObject GO;

	public Achievement()
	{ }

	public Achievement(int id, string name, List<double> required, List<int> reward)
	{
		this.id = id;
		this.name = name;
		this.required = required;
		this.reward = reward;
	}

	public void build(int i)
	{
		GO.transform.SetParent(Controller.s.achievementsList, false);
		GO.transform.Find("Name").GetComponent<Text>().text = name;
		GO.transform.Find("Description").GetComponent<Text>().text = description;
		// While a tier remains, the row shows that tier. Once all are collected it shows the last
		// tier's values, so the index stays in range.
		if (reward.Count > collected)
		{
			GO.transform.Find("Reward").GetComponentInChildren<TextMeshProUGUI>().text = reward[collected] + " <sprite=4>";
			GO.transform.Find("Progress").GetComponent<Text>().text = progress + "/" + required[collected];
		}
		else
		{
			GO.transform.Find("Reward").GetComponentInChildren<TextMeshProUGUI>().text = reward[reward.Count - 1] + " <sprite=4>";
			GO.transform.Find("Progress").GetComponent<Text>().text = progress + "/" + required[required.Count - 1];
		}
		// The lambda captures i, this achievement's index in Controller.achievs, which CollectBt
		// uses to find its row.
		GO.transform.Find("Reward").GetComponent<Button>().onClick.AddListener(() => this.CollectBt(i));

		UpdateInfoTxt();
	}

	/// <summary>
	/// Copies only the persisted fields. Name, tiers and GO stay as they were constructed.
	/// </summary>
	public void load(Achievement load)
	{
		progress = load.progress;
		collected = load.collected;
		notified = load.notified;
	}

	public void updateProgress()
	{
		// Ids 1 to COLLIDER map to building id - 1; for example, id 3 reads
		// buildings[2].ownedAlltime. Any other unlisted id resets progress to 0 and sends a mail.
		if (id == 0)
			progress = Player.tapsAlltime;
		else if (id >= 1 && id <= Constants.C.COLLIDER)
			progress = Controller.buildings[id - 1].ownedAlltime;
		else if (id == 32)
			progress = Player.collapsedAlltime;
		else if (id == 33)
			progress = PrestigeMenu.ownedArtifacts;
		else if (id == 34)
			progress = Player.singularityLvl;
		else if (id == 35)
			progress = Player.upgradePointsAlltime;
		else if (id == 36)
			progress = Player.matterAlltime;
		else if (id == 37)
			progress = Player.antimatterAlltime;
		else if (id == 38)
			progress = Player.timewarpAlltime;
		else if (id == 39)
			progress = Player.critColsAlltime;
		else if (id == 40)
			progress = Player.rapidColsAlltime;
		else if (id == 41)
			progress = Player.critTapsAlltime;
		else
		{
			progress = 0;
			Mail.mail("Achievement unknown", "Unknown achievement found");
		}
		UpdateProgressTxt();
		checkAvail();
	}

	public void checkAvail()
	{
		// Example: with required {10, 100}, collected 1 and progress 150, the second tier is
		// ready. When collected reaches 2, this branch is skipped and the label reads "Collected".
		if (collected < required.Count)
		{
			if (progress >= required[collected])
			{
				// notified stops the toast from repeating on every refresh. CollectBt clears it so
				// the next tier can toast again.
				if (!notified)
				{
					Toast.s.CreateToast("Achievement: " + name, 3);
					notified = true;
				}
				GO.transform.Find("Reward").GetComponent<Button>().interactable = true;
				Controller.s.optionsInfoBt.SetActive(true);
				Controller.s.achievementsInfoBt.SetActive(true);
			}
		}
		else 
		{
			GO.transform.Find("Reward").GetComponentInChildren<TextMeshProUGUI>().text = "Collected";
		}
	}

	public void CollectBt(int i)
	{
		// The reward is read before collected++, so the tier just earned is the one paid.
		Player.ChangeDarkMatter(Controller.achievs[i].reward[collected]);
		collected++;
		Player.achievsOwned++;
		UpdateInfoTxt();
		notified = false;
		UpdateProgressTxt();
		Controller.achievs[i].GO.transform.Find("Reward").GetComponent<Button>().interactable = false;

		if (reward.Count > collected)
		{
			Controller.achievs[i].GO.transform.Find("Reward").GetComponentInChildren<TextMeshProUGUI>().text = reward[collected] + " <sprite=4>";
		}
		else
			Controller.achievs[i].GO.transform.Find("Reward").GetComponentInChildren<TextMeshProUGUI>().text = "Finished";
		// Run after the advance, so the button comes back at once if progress already meets the
		// next threshold.
		checkAvail();
		if (collected == required.Count)
		{
			GO.transform.Find("Reward").GetComponentInChildren<TextMeshProUGUI>().text = "Collected";
		}
		Controller.s.optionsInfoBt.SetActive(false);
		Controller.s.achievementsInfoBt.SetActive(false);
		foreach (Building build in Controller.buildings)
			build.updateTxt();
	}

	private void UpdateInfoTxt()
	{
		Controller.s.achievsOwned.text = Constants.C.GetString("AchievsOwned").Replace("$", "" + Player.achievsOwned);
		Controller.s.achievsInfo.text = Constants.C.GetString("AchievsInfo").Replace("$", "" + Player.achievsOwned);
	}

	private void UpdateProgressTxt()
	{
		// Mathf.Min clamps the index, so a finished achievement shows its last threshold.
		GO.transform.Find("Progress").GetComponent<Text>().text = Converter.Convert(progress) + "/" + Converter.Convert(required[Mathf.Min(collected, required.Count - 1)]);
	}
}
