/*
 * Drives the shop screen. Update polls ad readiness on every 50th timer value to toggle the
 * watch-ad button and show the current matter offer. FixedUpdate refreshes the dark matter label
 * while the shop is open. Buy buttons pass product ids to Shop, and the ad button stores its offer
 * on PlayAd before playing the ad.
 */
using System;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ShopMenu : MonoBehaviour
{
	public static ShopMenu s;
	public Text darkMatterTxt;
	public GameObject removeAdsGO;
	public GameObject watchAdGO;
	public Text gems1Price;
	public Text gems2Price;
	public Text gems3Price;
	public Text gems4Price;
	public Text doubleAntiPrice;
	public Text removeAdsPrice;
	void Awake()
	{
		s = this;
		// Every price label starts empty.
		gems1Price.text = string.Empty;
		gems2Price.text = string.Empty;
		gems3Price.text = string.Empty;
		gems4Price.text = string.Empty;
		doubleAntiPrice.text = string.Empty;
		removeAdsPrice.text = string.Empty;
	}

	void Update()
	{
		if (Controller.timer % 50 == 0)
		{
			if (Advertisement.IsReady())
			{
				watchAdGO.GetComponent<Button>().interactable = true;
				watchAdGO.GetComponentInChildren<TextMeshProUGUI>().text = Constants.C.GetString("Shop WatchAd") + "\n" + Converter.Convert(Controller.s.GetMatterOffer()) + " <sprite=0>";
			}
			else
			{
				watchAdGO.GetComponent<Button>().interactable = false;
				watchAdGO.GetComponentInChildren<TextMeshProUGUI>().text = Constants.C.GetString("Shop MoreAdsInc");
			}
		}
	}
	void FixedUpdate()
	{
		if (MenuControl.s.curState == Constants.C.MenuStates.Shop)
			darkMatterTxt.text = Converter.Convert(Player.darkmatter);
	}

	public void removeAds()
	{
		// Sets the flag and disables the button so it cannot be bought again from this screen.
		Player.adsRemoved = true;
		removeAdsGO.GetComponent<Button>().interactable = false;
		removeAdsGO.GetComponentInChildren<Text>().text = "Ads removed";
	}

	public void BuyDoubleAntimatterBt()
	{
		Shop.BuyProductID(Shop.doubleAntimatterConsumable);
	}
	public void BuyRemoveAdsBt()
	{
		Shop.BuyProductID(Shop.removeAdsNonConsumable);
	}
	public void BuyGems1Bt()
	{
		Shop.BuyProductID(Shop.dmComsumable);
	}
	public void BuyGems2Bt()
	{
		Shop.BuyProductID(Shop.dm2Consumable);
	}
	public void BuyGems3Bt()
	{
		Shop.BuyProductID(Shop.dm3Consumable);
	}
	public void BuyGems4Bt()
	{
		Shop.BuyProductID(Shop.dm4Consumable);
	}
	public void WatchAdBt()
	{
		PlayAd.offer = Constants.C.Offer.Matter;
		// The offer amount is stored before the ad plays, taken at the moment of the tap.
		PlayAd.s.acceptedOfferMatter = Controller.s.GetMatterOffer();
		PlayAd.s.ShowAd(true);
	}
	
	public void CloudRestoreBt() {
		bool signedIn = PlayGamesPlatform.Instance.IsAuthenticated();
		// A signed-in player starts the Database restore coroutine; otherwise the Play Games offer
		// panel opens.
		if (signedIn)
            StartCoroutine(Database.s.Restore());
        else
            OfferPanel.s.openPanel(Constants.C.Offer.GPG);
	}
}
