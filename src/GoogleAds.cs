using GoogleMobileAds.Api;
using System;
using System.Collections;
using UnityEngine;

public class GoogleAds : MonoBehaviour
{
    public static GoogleAds s;

    public RewardBasedVideoAd interstitialAd;

    private bool autoRequest = false;

    private void Awake()
    {
        s = this;
    }

    public void Start()
    {
        interstitialAd = RewardBasedVideoAd.Instance;
        interstitialAd.OnAdLoaded += AdLoaded;
        interstitialAd.OnAdFailedToLoad += AdFailedToLoad;
        interstitialAd.OnAdOpening += AdOpening;
        interstitialAd.OnAdRewarded += AdRewarded;
        interstitialAd.OnAdClosed += AdClosed;
        interstitialAd.OnAdLeavingApplication += AdLeavingApplication;
        RequestInterstitial();
    }

    private IEnumerator RequestInterstitials()
    {
        yield return new WaitForSeconds(10);
        while(autoRequest)
        {
            if (!interstitialAd.IsLoaded())
            {
                RequestInterstitial();
            }
            yield return new WaitForSeconds(10);
        }
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1985, 1, 1))
            .TagForChildDirectedTreatment(true)
            .AddExtra("color_bg", "9B30FF")
            .Build();
    }

    private void RequestInterstitial()
    {
            #if UNITY_EDITOR
                string adUnitId = "unused";
            #else
            string adUnitId = "YOUR_AD_UNIT_ID";
            #endif
            interstitialAd.LoadAd(CreateAdRequest(), adUnitId);
    }

    public void TryToShowInterstitial(bool rewarded)
    {
        if (!Player.adsRemoved)
        {
            if (interstitialAd.IsLoaded())
            {
                PlayAd.rewardedAd = rewarded;
                ShowInterstitial();
            }
            else
            {
                RequestInterstitial();
            }
        }
    }

    private void ShowInterstitial()
    {
        interstitialAd.Show();
    }

    #region interstitial callback handlers

    public void AdLoaded(object sender, EventArgs args)
    {
        autoRequest = false;
    }

    public void AdFailedToLoad(object sender, EventArgs args)
    {
        if (!autoRequest)
        {
            autoRequest = true;
            StartCoroutine(RequestInterstitials());
        }
    }

    public void AdOpening(object sender, EventArgs args)
    {

    }

    public void AdStarted(object sender, EventArgs args)
    {

    }

    public void AdClosed(object sender, EventArgs args)
    {
        if (PlayAd.rewardedAd)
        {
            PlayAd.s.FinishAd();
        }
        RequestInterstitial();
    }

    public void AdRewarded(object sender, Reward args)
    {
        Mail.mail("AdRewarded", "Never called for interstitials, or is it?");
    }

    public void AdLeavingApplication(object sender, EventArgs args)
    {

    }

    #endregion

}
