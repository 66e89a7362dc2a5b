/*
 * Models a levelled power bought with antimatter, pairing saved state (id, level, unlocked) with
 * runtime values and a UI object bound in build. build wires the sell button and pointer triggers;
 * while the buy button is held, tick repeats upgradeBt at shortening intervals. Each level change
 * recomputes price and effect, then updateMenus refreshes whichever buildings, tap building or
 * artifact prices depend on this artifact's id. Price is divided by the Sustain artifact's effect,
 * so any change to Sustain reprices every artifact. salvage removes the artifact and returns
 * antimatter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class Artifact
{
	public int id;
	public int level;
	public bool unlocked;
	/// <summary>
	/// Not written by XML serialization: load restores only level and unlocked and derives effect
	/// and price again, while increase and priceIncFac come from the constructor.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public double effect, increase, price, origPrice, priceIncFac;
	[System.Xml.Serialization.XmlIgnore]
	public ArtifactGO GO;
	/// <summary>
	/// Hold-to-buy state, set by the pointer triggers wired in build and read each frame by tick;
	/// pointer up clears all four.
	/// </summary>
	private bool pressed;
	private float pressedTime;
	private float lastPurchase;
	private int pressedUps;

	private string name = string.Empty;
	private string info = string.Empty;

	public Artifact(){}

	/// <summary>
	/// info is treated as a localization key, and its "$" placeholder is later replaced by the
	/// formatted effect in SetInfo; name is shown unchanged.
	/// </summary>
	public Artifact(int id, string name, string info, double increase, double priceIncFac)
	{
		this.id = id;
		this.name = name;
		this.info = Constants.C.GetString(info);
		this.effect = 0;
		this.increase = increase;
		this.priceIncFac = priceIncFac;
		// Every artifact starts at a base price of 10 before priceIncFac and the Sustain
		// discount apply.
		this.origPrice = 10;
		this.price = origPrice;
	}

	/// <summary>
	/// The id argument only picks the sprite. Pointer down buys once immediately and starts the
	/// hold that tick repeats; the buy button must already carry an EventTrigger component.
	/// </summary>
	public void build(int id)
	{
		GO.image.sprite = Controller.s.divinePowerSprites[id];

		GO.sellBt.onClick.AddListener(delegate{this.sellBt();});

		EventTrigger trigger = GO.buyBt.gameObject.GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((data) => { upgradeBt(); pressed = true; });
		trigger.triggers.Add(entry);
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		entry.callback.AddListener((data) => { pressed = false; pressedTime = 0; lastPurchase = 0; pressedUps = 0; });
		trigger.triggers.Add(entry);

		GO.gameObject.SetActive(unlocked);
		GO.nameTxt.text = this.name;
		SetInfo();
		GO.lvlTxt.text = "Level: " + level;
		updateCost();
		GO.costTxt.text = Converter.Convert(price);
	}

	/// <summary>
	/// Example: Recov with increase 2 loaded at level 3 gets 2 × 1.35² ≈ 3.65, while another
	/// artifact with the same increase and level gets 6.
	/// </summary>
	public void load(Artifact load)
	{
		level = load.level;
		unlocked = load.unlocked;
		updateCost();
		// Recov grows geometrically, multiplying its effect by 1.35 per level above 1; all
		// others grow linearly with level.
		if (id == Constants.C.A.Recov && level > 0)
			effect = increase * Mathf.Pow(1.35f, level - 1);
		else
			effect = increase * level;
	}

	/// <summary>
	/// The repeat interval shortens as purchases accumulate during the hold: 0.2 s, then 0.1 s
	/// after 5, 0.05 s after 20 and 0.025 s after 50. The pointer-down purchase is not counted, so
	/// the first repeat comes once the hold passes 0.2 s.
	/// </summary>
	public void tick()
	{
		if (pressed)
		{
			pressedTime += Time.deltaTime;
			float speed = 0.2f;
			if (pressedUps > 5)
				speed = 0.1f;
			if (pressedUps > 20)
				speed = 0.05f;
			if (pressedUps > 50)
				speed = 0.025f;
			if (pressedTime > lastPurchase + speed)
			{
				upgradeBt();
				pressedUps++;
				lastPurchase = pressedTime;
			}
		}
	}
	/// <summary>
	/// Raises the level without spending anything, since upgradeBt pays first.
	/// </summary>
	public void upgrade()
	{
		level++;
		GO.lvlTxt.text = "Level: " + level;
		updateCost();
		GO.costTxt.text = Converter.Convert(price);
		if (id == Constants.C.A.Recov && level > 0)
			effect = increase * Mathf.Pow(1.35f, level - 1);
		else
			effect = increase * level;
		SetInfo();
		updateMenus();
		// Speed changes the building speed, so every building's cycle time and text must be
		// rebuilt after it levels.
		if (id == Constants.C.A.Speed)
			foreach (Building b in Controller.buildings)
			{
				b.recalcTime();
				b.updateTxt();
			}
	}

	/// <summary>
	/// Mighty is capped at level 100, while TapCrit and Rapid are marked MAX whenever this runs;
	/// the MAX text is what upgradeBt checks before buying.
	/// </summary>
	public void updateArtifactMaxed()
	{
		if (id == Constants.C.A.Mighty && level >= 100)
		{
			GO.buyBt.interactable = false;
			GO.costTxt.text = "MAX";
		}
		if (id == Constants.C.A.TapCrit)
		{
			GO.buyBt.interactable = false;
			GO.costTxt.text = "MAX";
		}
		if (id == Constants.C.A.Rapid)
		{
			GO.buyBt.interactable = false;
			GO.costTxt.text = "MAX";
		}
	}

	/// <summary>
	/// Example without a discount: level 3 with priceIncFac 2 costs 10 × 2² = 40.
	/// </summary>
	public void updateCost()
	{
		// Price follows origPrice * priceIncFac^(level-1) divided by the Sustain discount.
		// At level 1 with a 20% discount this is 10 / 1.2 ≈ 8.33; level 0 gives origPrice /
		// priceIncFac.
		price = origPrice * System.Math.Pow(priceIncFac, level - 1) / (1 + Controller.artifacts[Constants.C.A.Sustain].effect/100f);
	}

	/// <summary>
	/// Starts at level 1 with effect equal to increase, which matches both growth rules at level 1
	/// because 1.35⁰ is 1; the artifact then moves to the end of its list and flashes.
	/// </summary>
	public void unlock()
	{
		unlocked = true;
		GO.gameObject.SetActive(true);
		level = 1;
		effect = increase;
		GO.lvlTxt.text = "Level: " + level;
		SetInfo();
		updateCost();
		GO.costTxt.text = Converter.Convert(price);
		updateMenus();
		GO.transform.SetAsLastSibling();
		Controller.s.FlashArtifact(id);
	}

	private void SetInfo()
	{
		GO.infoTxt.text = info.Replace("$", Converter.Convert(effect));
	}

	/// <summary>
	/// Zeroes level and effect without redrawing the artifact's own texts, then lets updateMenus
	/// refresh whatever depended on it.
	/// </summary>
	public void lockBack()
	{
		unlocked = false;
		GO.gameObject.SetActive(false);
		level = 0;
		effect = 0;
		updateMenus();
	}

	public void updatePrice()
	{
		updateCost();
		GO.costTxt.text = Converter.Convert(price);
	}

	/// <summary>
	/// Refreshes dependants by id. Tap updates the tap building, Prod updates the building texts,
	/// and Cost updates both. Any id not listed, Speed included, recalculates every building's
	/// cycle time before redrawing it.
	/// </summary>
	private void updateMenus()
	{
		if (id == Constants.C.A.Tap)
			TapBuilding.updateTapBuilding();
		else if (id == Constants.C.A.Prod)
		{
			for (int i = 0; i < Constants.C.COLLIDER; i++)
				Controller.buildings[i].updateTxt();
		}
		else if (id == Constants.C.A.Cost)
		{
			TapBuilding.updateTapBuilding();
			for (int i = 0; i < Constants.C.COLLIDER; i++)
				Controller.buildings[i].updateTxt();
		}
		else if (id == Constants.C.A.Sustain)
		{
			// Sustain discounts every artifact price, so all artifacts are repriced.
			for (int i = 0; i < Constants.C.DIVINE_POWERS; i++)
				Controller.artifacts[i].updatePrice();
		}
		else
		{
			for (int i = 0; i < Constants.C.COLLIDER; i++)
			{
				Controller.buildings[i].recalcTime();
				Controller.buildings[i].updateTxt();
			}
		}
	}

	/// <summary>
	/// ownedArtifacts is decremented before the price lookup, so the refund is priced at the new
	/// count; without refund only a quarter of it comes back. The final line gives the divine power
	/// list a small scroll velocity.
	/// </summary>
	public void salvage(bool refund)	// Salvage
	{
		PrestigeMenu.ownedArtifacts--;
		unlocked = false;
		level = 0;
		price = origPrice;
		effect = 0;
		GO.gameObject.SetActive(false);
		if (refund)
			Player.ChangeAntimatter(PrestigeMenu.GetArtifactPrice(PrestigeMenu.ownedArtifacts));
		else
			Player.ChangeAntimatter(0.25 * PrestigeMenu.GetArtifactPrice(PrestigeMenu.ownedArtifacts));
		PrestigeMenu.s.UpdateArtifactInfo();
		if (id == Constants.C.A.Sustain)
			foreach (Artifact a in Controller.artifacts)
				a.updateCost();
		foreach (Building b in Controller.buildings)
		{
			b.recalcTime();
			b.updateTxt();
		}
		updateMenus();
		PrestigeMenu.s.divinePowerList.velocity = new Vector2(0, 5);
	}

	public void upgradeBt()
	{
		// The price is checked before anything is spent, so a hold that runs out of currency
		// simply stops buying; an artifact marked MAX buys nothing, as its trigger fires anyway.
		if (Player.antimatter >= price && GO.costTxt.text != "MAX")
		{
			Player.ChangeAntimatter(-price);
			upgrade();
		}
	}

	/// <summary>
	/// Nothing is sold here: the id is recorded in PrestigeMenu.tryingToSell and the Sell offer
	/// panel opens.
	/// </summary>
	public void sellBt()
	{
		PrestigeMenu.tryingToSell = id;
		OfferPanel.s.openPanel(Constants.C.Offer.Sell);
	}
}
