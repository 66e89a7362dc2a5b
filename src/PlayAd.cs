using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Shows video ads and grants the reward for the stored offer once an ad finishes.
/// </summary>
public class PlayAd : MonoBehaviour
{
    public static PlayAd s;

    public static bool watchingAd = false;
    public static bool rewardedAd = false;
    public static float adCooldown = 15f;
    public static Constants.C.Offer offer = Constants.C.Offer.Unset;

    public double acceptedOfferMatter = 0;
    public int adDelay = 120;

    void Awake()
    {
        s = this;
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so this counts down in game
        // seconds and keeps going below zero.
        adCooldown -= Time.deltaTime;
    }

    public void ShowAd(bool overwrite)
    {
        if (Player.adsRemoved && !overwrite) //If you bought the ads off and our system calls this method, we just "fake" that the ad has been watched through.
        {
            FinishAd();
        } 
        else if(Advertisement.IsReady())
        {
            watchingAd = true;
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleAdResult;
            Advertisement.Show(string.Empty, options); //an empty string means no placement restrictions. placement "rewardedVideo" is for skippable ads.
        } else if(GoogleAds.s.interstitialAd.IsLoaded())
        {
            GoogleAds.s.TryToShowInterstitial(true); //true indicates that we want it done no matter if interstitial ads are disabled.
        }
    }

    private void HandleAdResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                FinishAd();
                break;
            // Skipped ads give no reward.
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                Toast.s.CreateToast("Showing the ad failed, please try again later", 5.0f);
                break;
        }

        watchingAd = false;
        IdleReward.time = System.DateTime.Now; //because an ad has been shown, the player is no longer offline. A phone call or another app couldve resulted in this.
    }

    public void FinishAd()
    {
        print("finished the ad with this offer: " + offer);
        if (offer == Constants.C.Offer.DarkMatter)
        {
            Player.ChangeDarkMatter(10);
        }
        else if (offer == Constants.C.Offer.Matter)
        {
            Player.ChangeMatter(acceptedOfferMatter);
            Toast.s.CreateToast("+" + Converter.Convert(acceptedOfferMatter) + " " + Constants.C.GetString("matter"), 3.0f);
        }
        else if (offer == Constants.C.Offer.TwiceAM)
        {
            PrestigeMenu.s.prestige(true);
        }
        else if (offer == Constants.C.Offer.Speed)
        {
            // Repeated ads stack, because each adds 45000 to whatever time remains.
            AbilityMenu.doubleSpeedTimer += 45000;
            Toast.s.CreateToast(Constants.C.GetString("DoubleSpeedBuff"), 3.0f);
            // Refreshes every building label so the shown rates include the buff.
            for (int i = 0; i < Constants.C.COLLIDER; i++)
            {
                Controller.buildings[i].updateTxt();
            }
        }
        else if (offer == Constants.C.Offer.Prod)
        {
            AbilityMenu.doubleProdTimer += 45000;
            Toast.s.CreateToast(Constants.C.GetString("DoubleProdBuff"), 3.0f);
            for (int i = 0; i < Constants.C.COLLIDER; i++)
            {
                Controller.buildings[i].updateTxt();
            }
        }
        else if (offer == Constants.C.Offer.Tap)
        {
            AbilityMenu.doubleTapTimer += 45000;
            Toast.s.CreateToast(Constants.C.GetString("DoubleTapBuff"), 3.0f);
            TapBuilding.updateTapBuilding();
        }

        // The shop's watch-ad button follows Unity Ads readiness after every reward.
        if (Advertisement.IsReady())
        {
            ShopMenu.s.watchAdGO.GetComponent<Button>().interactable = true;
        }
        else //if the video's not ready yet, disable the BUY button in the shop.
        {
            ShopMenu.s.watchAdGO.GetComponent<Button>().interactable = false;
        }
    }
}
