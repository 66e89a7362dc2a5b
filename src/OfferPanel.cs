/*
 * Shows a yes/no dialog for one offer at a time. openPanel stores the offer kind in PlayAd.offer,
 * fills the text and button labels, and animates the panel in; the accept and deny handlers wired
 * in Awake then branch on that stored kind. Some acceptances chain into another offer: Confirm or
 * Instant lead to TwiceAM when an ad is available, Sell leads to SellConf, and LoadConf leads to
 * GPG when the player is not signed in. Rewarded-video offers reach PlayAd.FinishAd through
 * PlayAd.ShowAd, which reads the same PlayAd.offer value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

using GooglePlayGames;

using TMPro;

public class OfferPanel : MonoBehaviour
{
    public static OfferPanel s = null;

    public GameObject txt;
    public GameObject accept;
    public GameObject deny;

    /// <summary>
    /// Declining the Rate offer sets this to 20, and every accepted offer lowers it by one.
    /// </summary>
    public static int rateWaiter;

    /// <summary>
    /// True from openPanel until the first accept or deny; both handlers do nothing while it is
    /// false, so each opening is answered once.
    /// </summary>
    private bool offering = false;
    string yes;
    string no;

    /// <summary>
    /// Both costs are in dark matter: the instant cost is checked in openPanel and again on accept,
    /// and the salvage cost is checked after SellConf opens.
    /// </summary>
    public readonly int instantPrestigeCost = 10;
    public readonly int salvageCost = 25;

    void Awake()
    {
        s = this;

        // The Yes and No labels are looked up once here, so Constants.C must already be usable in
        // Awake.
        yes = Constants.C.GetString("Yes");
        no = Constants.C.GetString("No");
        accept.GetComponent<Button>().onClick.AddListener(acceptOffer);
        deny.GetComponent<Button>().onClick.AddListener(denyOffer);
    }

    void setOfferPanelTxts(string offer, string left, string right)
    {
        txt.GetComponent<TextMeshProUGUI>().text = offer;
        accept.GetComponentInChildren<Text>().text = left;
        deny.GetComponentInChildren<Text>().text = right;
    }

    public void openPanel(Constants.C.Offer offer)
    {
        print("opening the panel with this offer: " + offer);
        offering = true;
        // The button is re-enabled on every open because the Instant and SellConf paths may
        // disable it, and that state would otherwise carry over to the next offer.
        accept.GetComponent<Button>().interactable = true;
        // This shared value is what denyOffer, acceptOffer and PlayAd.FinishAd all branch on.
        PlayAd.offer = offer;
        if(offer == Constants.C.Offer.TwiceAM)
        {
            // The "$" in the localized text is replaced by the formatted PrestigeMenu.theoGet
            // value.
            string offerTxt = Constants.C.GetString("OfferAntimatter").Replace("$", Converter.Convert(PrestigeMenu.theoGet));
            setOfferPanelTxts(offerTxt, yes, no);
        } else if (offer == Constants.C.Offer.Confirm)
        {
            setOfferPanelTxts(Constants.C.GetString("Sure"), yes, no);
        } else if (offer == Constants.C.Offer.GPG)
        {
            setOfferPanelTxts(Constants.C.GetString("LoginRequired"), "Login", no);
        } else if (offer == Constants.C.Offer.Sell)
        {
            // Sell shows 25% and SellConf shows 75% of the price for index ownedArtifacts - 1;
            // with a price of 1000 these show 250 and 750.
            string text = Converter.Convert(PrestigeMenu.GetArtifactPrice(PrestigeMenu.ownedArtifacts - 1) * 0.25);
            setOfferPanelTxts(Constants.C.GetString("OfferPanel Salvage").Replace("$", text), yes, no);
        } else if (offer == Constants.C.Offer.SellConf)
        {
            string text = Converter.Convert(PrestigeMenu.GetArtifactPrice(PrestigeMenu.ownedArtifacts - 1) * 0.75);
            setOfferPanelTxts(Constants.C.GetString("OfferPanel SalvageBoost").Replace("$", text), yes, no);
        } else if (offer == Constants.C.Offer.LoadConf)
        {
            setOfferPanelTxts(Constants.C.GetString("WantCloudLoad"), yes, no);
        } else if (offer == Constants.C.Offer.Delete)
        {
            setOfferPanelTxts(Constants.C.GetString("OfferPanel Delete"), yes, no);
        } 
        else if (offer == Constants.C.Offer.Instant) 
        {
            setOfferPanelTxts(Constants.C.GetString("OfferPanel Instant").Replace("$", "" + instantPrestigeCost), yes, no);
            // With 9 dark matter the button is disabled while the text is still shown; with 10 it
            // stays enabled.
            if(Player.darkmatter < instantPrestigeCost)
            {
                accept.GetComponent<Button>().interactable = false;
            }
        } else if (offer == Constants.C.Offer.Rate)
        {
            setOfferPanelTxts(Constants.C.GetString("Rate"), Constants.C.GetString("OfferPanel Rate"), no);
        } else if (offer == Constants.C.Offer.DarkMatter)
        {
            setOfferPanelTxts(Constants.C.GetString("Offerpanel DarkMatterOffer"), yes, no);
        } else if (offer == Constants.C.Offer.Matter)
        {
            string offerTxt = Constants.C.GetString("Offerpanel MatterOffer").Replace("$", Converter.Convert(Controller.s.GetMatterOffer()));
            setOfferPanelTxts(offerTxt, yes, no);
        } else if (offer == Constants.C.Offer.Speed)
        {
            setOfferPanelTxts(Constants.C.GetString("SpeedOffer"), yes, no);
        } else if (offer == Constants.C.Offer.Prod)
        {
            setOfferPanelTxts(Constants.C.GetString("ProdOffer"), yes, no);
        } else if (offer == Constants.C.Offer.Tap)
        {
            setOfferPanelTxts(Constants.C.GetString("TapOffer"), yes, no);
        }
        s.GetComponent<Animator>().SetBool("active", true);
    }

    void denyOffer()
    {
        if (offering)
        {
            offering = false;
            GetComponent<Animator>().SetBool("active", false);
            // Declining TwiceAM still prestiges, only with false instead of the ad reward, and
            // declining SellConf salvages with false; other declines just close the panel.
            if(PlayAd.offer == Constants.C.Offer.TwiceAM)
            {
                PrestigeMenu.s.prestige(false);
            } else if (PlayAd.offer == Constants.C.Offer.Rate)
            {
                rateWaiter = 20;
            } 
            else if (PlayAd.offer == Constants.C.Offer.SellConf)
            {
                Controller.artifacts[PrestigeMenu.tryingToSell].salvage(false);
            }
        }
    }

    void acceptOffer()
    {
        if (offering)
        {
            // The flag is cleared and the panel closed before branching, because several branches
            // call openPanel, which sets the flag and reopens the panel; the reverse order would
            // hide the chained offer at once.
            offering = false; rateWaiter--;
            s.GetComponent<Animator>().SetBool("active", false);
            if (PlayAd.offer == Constants.C.Offer.TwiceAM)
            {
                PlayAd.s.ShowAd(false);
            }
            else if (PlayAd.offer == Constants.C.Offer.Confirm)
            {
                // If either ad network has an ad ready, the doubled-antimatter offer is shown
                // next; otherwise the player prestiges straight away.
                if (Advertisement.IsReady() || GoogleAds.s.interstitialAd.IsLoaded())
                {
                    openPanel(Constants.C.Offer.TwiceAM);
                } else
                {
                    PrestigeMenu.s.prestige(false);
                }
            } 
            else if (PlayAd.offer == Constants.C.Offer.Rate)
            {
                //open PlayStore page
                Controller.rated = true;
                Application.OpenURL(Constants.C.GoogleURL);
            }
            else if (PlayAd.offer == Constants.C.Offer.GPG)
            {
                Controller.s.MyAuthenticate();
            }
            else if (PlayAd.offer == Constants.C.Offer.Sell)
            {
                openPanel(Constants.C.Offer.SellConf);
                // This check must follow openPanel, which has just re-enabled the button; with 24
                // dark matter the SellConf accept stays disabled.
                if (Player.darkmatter < salvageCost)
                {
                    accept.GetComponent<Button>().interactable = false;
                }
            }
            else if (PlayAd.offer == Constants.C.Offer.LoadConf)
            {
                if (PlayGamesPlatform.Instance.IsAuthenticated())
                {
                    StartCoroutine(Database.s.Load());
                }
                else
                {
                    openPanel(Constants.C.Offer.GPG);
                }
            }
            else if (PlayAd.offer == Constants.C.Offer.SellConf)
            {
                // The cost is taken before the optional ad, and salvage(true) runs whether or not
                // an ad was shown.
                Player.darkmatter -= salvageCost;
                if (Advertisement.IsReady() || GoogleAds.s.interstitialAd.IsLoaded())
                {
                    PlayAd.s.ShowAd(false);
                }
                Controller.artifacts[PrestigeMenu.tryingToSell].salvage(true);
            }
            else if (PlayAd.offer == Constants.C.Offer.Delete)
            {
                SaveLoad.WipeSave();
            }
            else if (PlayAd.offer == Constants.C.Offer.Instant)
            {
                // Dark matter is checked again because it may have changed while the panel was
                // open.
                if (Player.darkmatter >= instantPrestigeCost)
                {
                    Player.darkmatter -= instantPrestigeCost;
                    if (Advertisement.IsReady() || GoogleAds.s.interstitialAd.IsLoaded())
                    {
                        openPanel(Constants.C.Offer.TwiceAM);
                    } else
                    {
                        PrestigeMenu.s.prestige(false);
                    }
                }
            } else //all videos rewarded tasks (PlayAd.FinishAd())
            {
                // The matter amount is fixed when the offer is accepted, so FinishAd pays that
                // value rather than one computed when the ad ends.
                PlayAd.s.acceptedOfferMatter = Controller.s.GetMatterOffer();
                PlayAd.s.ShowAd(false);
            }
        }
    }
}
