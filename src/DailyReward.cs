/*
 * Runs the daily reward panel. A claim opens 23 hours after the last one, and the streak counter
 * rewardDay goes back to zero once 48 hours have passed. ClaimBt pays out, stamps dailyRewardTime
 * and saves, and checkReady sets the claim button and the menu button's look. Update keeps the
 * countdown text and that availability current. dailyRewardTime and rewardDay are static, so any
 * caller shares them.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyReward : MonoBehaviour
{
    public static DailyReward s;

    public GameObject dailyRewardBt;

    public LocalizationParamsManager param;

    public Image[] days = new Image[8];

    public Button claimBt;

    /// <summary>
    /// MinValue makes the first checkReady see more than 48 hours and offer a day-zero claim.
    /// </summary>
    public static DateTime dailyRewardTime = DateTime.MinValue;

    private TimeSpan serverLocalDiff;

    public Text info;

    public static int rewardDay = 0;

    /// <summary>
    /// 23 hours in seconds, which is 82800.
    /// </summary>
    public readonly int dailyRewardSeconds = 60 * 60 * 23;

    private void Awake()
    {
        s = this;
    }

    private void Start()
    {
        setColors();
    }

    private void Update()
    {
        // The countdown is computed only while the panel's animator is in InfoShowAnim. Otherwise
        // availability is rechecked on frames where Controller.timer is a multiple of 25.
        if(gameObject.transform.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("InfoShowAnim"))
        {
            DateTime nextDay = dailyRewardTime.AddSeconds(dailyRewardSeconds);
            int remaining = (int)(nextDay - DateTime.Now).TotalSeconds;
            if(remaining < 0)
            {
                info.text = Constants.C.GetString("RewardMsgRdy");
            }
            else
            {
                // Splits the seconds into parts: 3725 gives 1 hour, 2 minutes and 5 seconds.
                int hours = remaining / 3600;
                int minutes = (remaining - hours * 3600) / 60;
                int seconds = remaining - hours * 3600 - minutes * 60;
                info.text = Constants.C.GetString("RewardMsg");
                param.SetParameterValue("h", "" + hours);
                param.SetParameterValue("m", "" + minutes);
                param.SetParameterValue("s", "" + seconds);
            }
            checkReady(false);
        }else if(Controller.timer % 25 == 0)
        {
            checkReady(false);

        }
    }

    public void checkReady(bool autoopen)
    {
        DateTime now = DateTime.Now;
        // The 48-hour test runs first, so a lapsed streak restarts at day 0 instead of carrying
        // on.
        if((now - dailyRewardTime).TotalHours > 48)
        {
            rewardDay = 0;
            claimBt.interactable = true;
            dailyRewardBt.GetComponent<Image>().color = Color.white;
            if(autoopen)
            {
                gameObject.transform.GetComponent<Animator>().SetTrigger("show");
            }
            dailyRewardBt.GetComponent<Animator>().SetBool("available", true);
        }
        else if((now - dailyRewardTime).TotalSeconds > dailyRewardSeconds)
        {
            claimBt.interactable = true;
            dailyRewardBt.GetComponent<Image>().color = Color.white; 
            if(autoopen)
            {
                gameObject.transform.GetComponent<Animator>().SetTrigger("show");
            }
            dailyRewardBt.GetComponent<Animator>().SetBool("available", true);
        }
        else
        {
            claimBt.interactable = false;
            dailyRewardBt.GetComponent<Image>().color = Constants.C.myDisabledButton;
            dailyRewardBt.GetComponent<Animator>().SetBool("available", false);
        }
    }

    private void setColors()
    {
        for (int i = 0; i < 7; i++)
        {
            // Claimed days, the day to claim next and later days each get their own colour.
            // days[7] is lit only once seven claims have been made.
            if(rewardDay > i)
            {
                days[i].color = Constants.C.myLightPetrol;
            }else if(rewardDay == i)
            {
                days[i].color = Constants.C.myOrange;
            }
            else
            {
                days[i].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }
        }
        if(rewardDay >= 7)
        {
            days[7].color = Constants.C.myOrange;
        }
    }

    public void dailyRewardsBt()
    {
        gameObject.transform.GetComponent<Animator>().SetTrigger("show");
    }

    public void ClaimBt()
    {
        // Pays 5 × (rewardDay + 2), capped at 40: day 0 pays 10, day 1 pays 15, and day 6 and
        // later pay 40.
        Player.ChangeDarkMatter(Math.Min(5 * (rewardDay + 2), 40));
        claimBt.GetComponent<Button>().interactable = false;
        dailyRewardBt.GetComponent<Animator>().SetBool("available", false);
        // The timestamp and the increment come before LocalSave, so the saved state already holds
        // this claim.
        dailyRewardTime = DateTime.Now;
        rewardDay++;
        SaveLoad.LocalSave();
        setColors();
        GoogleAds.s.TryToShowInterstitial(false);
    }

    public void closeBt()
    {
        gameObject.transform.GetComponent<Animator>().SetTrigger("hide");
    }
}
