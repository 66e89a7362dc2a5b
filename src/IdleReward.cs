/*
 * Turns time spent away from the app into a temporary speed multiplier. While the app is focused,
 * FixedUpdate keeps the static time stamp current, and after focus returns HandleFocusStart adds
 * the gap to away and shows the hourglass. ShowIdleRewardMenu caps and displays away, and
 * rewardOkBt converts a share of it into warpTime and sizes the curve through SetWarpValues.
 * FixedUpdate then walks mult up a ramp, across a plateau and back down to 1 before clearing the
 * warp and saving; OnApplicationPause saves and plans reminder notifications.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Assets.SimpleAndroidNotifications;
using I2.Loc;
using TMPro;

public class IdleReward : MonoBehaviour
{
    public static IdleReward s;
    public GameObject idleRewardPanel;
    public Animator animator;
    public Text text;
    public LocalizationParamsManager param;
    public TextMeshProUGUI rewardLb;
    public ParticleSystem timewarp;
    public static DateTime time;
    public static int away = 0;
    public static bool evaluated = false;
    public GameObject speedBuff;
    public static float warpTime = 0;
    /// <summary>
    /// Warp duration in units of warpedTime, at most 60.
    /// </summary>
    public static float length;              //length of the curve
    /// <summary>
    /// Peak bonus over the normal speed of 1, chosen so the area under the bonus equals the warp time.
    /// </summary>
    public static float height;              //height of the curve
    public static float warpedTime = 0;
    public static bool focused = true;
    public static float mult = 1;
    /// <summary>
    /// True when no warp is running. rewardOkBt clears it and the post-curve branch of FixedUpdate
    /// sets it again, so the finish text and the particle stop happen once per warp.
    /// </summary>
    bool timeWarpFinished = true;

    void Awake()                //initialize singleton
    {
        s = this;
        time = DateTime.Now;
    }
    void Start()
    {
        HandleFocusStart();
    }
    void FixedUpdate()
    {
        if (focused && evaluated)
        {
            time = DateTime.Now;
        }
        // warpedTime grows 0.02 per fixed step, and mult follows a trapezoid: a linear rise over
        // the first quarter of length, a flat 1 + height until three quarters, then a linear fall
        // to 1 at length. Example: length 60 and height 200 give mult 101 at 7.5, 201 from 15 to
        // 45, and 101 at 52.5.
        if (warpTime > 0)
        {
            warpedTime += 0.02f; 
            if (warpedTime < length * 0.25f)
            {
                mult = 1 + height * (4 * warpedTime / length);
                setInfo();
                ParticleSystem.MainModule wtp = timewarp.main;
                wtp.startSpeed = 500 + 2000 * warpedTime / length;
            }
            else if (warpedTime < length * 0.75f)
            {
                mult = 1 + height;
                setInfo();
            }
            else if (warpedTime < length)
            {
                mult = 1 + height * (4 * (length - warpedTime) / length);
                // If mult reaches 1 or less before length, it is held at 1 and warpedTime is moved
                // to length, so the end branch runs on the next step.
                if (mult <= 1)
                {
                    mult = 1;
                    warpedTime = length;
                }
                setInfo();
                ParticleSystem.MainModule wtp = timewarp.main;
                wtp.startSpeed = 500 + 2000 * (1 - warpedTime / length);
            }
            else
            {
                if (!timeWarpFinished)
                {
                    mult = 1;
                    speedBuff.GetComponent<Text>().text = Constants.C.GetString("SpeedBuff").Replace("$", "1.00").Replace("€", "100.00");
                    timewarp.Stop();
                }
                timeWarpFinished = true;
                // After the curve, the buff text keeps its finished values for another 1.25 of
                // warpedTime. Then it hides, warpTime and warpedTime reset and the state is saved;
                // warpTime > 0 keeps this branch running until then.
                if (warpedTime > length + 1.25f)
                {
                    speedBuff.SetActive(false);
                    warpTime = 0;
                    warpedTime = 0;
                    SaveLoad.LocalSave();
                }
            }
        }
    }

    public void setInfo()
    {
        // "$" gets mult and "€" the percent of the curve done, both formatted with "##.00", which
        // drops a leading zero: 0.3 % shows as ".30" and 50 % as "50.00".
        speedBuff.GetComponent<Text>().text = Constants.C.GetString("SpeedBuff").Replace("$", mult.ToString("##.00")).Replace("€", (warpedTime / length * 100).ToString("##.00"));
    }

    public void SetHourglass(bool visible)
    {
        GetComponent<Button>().interactable = visible;
        // Hiding sets alpha 0 and disables both raycasts and the button, so the invisible
        // hourglass cannot be clicked.
        int alpha = 1;
        if (!visible) alpha = 0;
        GetComponent<CanvasGroup>().alpha = alpha;
        GetComponent<Image>().raycastTarget = visible;
    }

    public void ShowIdleRewardMenu()
    {
        // Caps offline time at 8 hours plus the Eternity bonus, in seconds.
        away = Math.Min(away, (8  + (int)Controller.artifacts[Constants.C.A.Eternity].effect) * 60 * 60);
        idleReward();
        animator.SetBool("active", true);
    }

    public void SetWarpValues()
    {
        // Example: warpTime 9,000 has a square root of about 94.9, which is capped to length 60,
        // giving height 9000 / 45 = 200. warpTime 100 gives length 10 and height about 13.3. Past
        // the cap, longer warps raise height instead of length.
        length = Mathf.Min(Mathf.Sqrt(warpTime), 60);
        height = warpTime / (3 * (length / 4));
        speedBuff.SetActive(true);
        if (HomeMenu.effectsOn)
        {
            timewarp.Play();
        }
    }

    public void rewardOkBt()
    {
        animator.SetBool("active", false);
        Player.timewarpAlltime += away / 3600d;
        // A base 25 % of the away time is granted, plus the Idle artifact's effect as a percent.
        float timewarpRatio = (float)(Constants.C.IDLEEFFECTIVITY + Controller.artifacts[Constants.C.A.Idle].effect / 100f);
        // Example: 36,000 s away at a ratio of 0.25 gives warpTime 9,000.
        warpTime = away * timewarpRatio;
        SetWarpValues();
        warpedTime = 0;
        away = 0;
        SetHourglass(false);
        SaveLoad.LocalSave();
        // Cleared last, after the new warp values are in place, so the end-of-curve branch shows
        // the finish text once for this warp.
        timeWarpFinished = false;
    }

    public void CloseBt()
    {
        animator.SetBool("active", false);
    }

    public void idleReward()
    {
        // Splits away seconds into units by integer division; 3,725 s gives 0 d, 1 h, 2 m, 5 s.
        int days = away / 86400;
        int hours = (away - 86400 * days) / 3600;
        int minutes = (away - 86400 * days - 3600 * hours) / 60;
        int seconds = away - 86400 * days - 3600 * hours - 60 * minutes;
        param.SetParameterValue("d", "" + days);
        param.SetParameterValue("h", "" + hours);
        param.SetParameterValue("m", "" + minutes);
        param.SetParameterValue("s", "" + seconds);
        idleRewardPanel.transform.Find("Slider").GetComponent<Slider>().value = (float)(Constants.C.IDLEEFFECTIVITY + Controller.artifacts[Constants.C.A.Idle].effect / 100f);
        // The numbers are added before the string is joined, so an Idle effect of 5 reads "30%".
        idleRewardPanel.transform.Find("Slider").GetComponentInChildren<Text>().text =  25d + (float)Controller.artifacts[Constants.C.A.Idle].effect + "%";
        idleRewardPanel.transform.Find("Duration").GetComponent<Text>().text =   (8d + Controller.artifacts[Constants.C.A.Eternity].effect) + " " + Constants.C.GetString("Hours");
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus clears evaluated, so the next focus gain runs HandleFocusStart and counts
        // the gap. The call made during the loss itself does nothing, because focused is false.
        focused = hasFocus;
        if (!hasFocus)
        {
            evaluated = false;
        }
        if (!evaluated)
        {
            HandleFocusStart();
        }
    }

    public void HandleFocusStart()
    {
        // During an ad nothing is counted and evaluated stays false, so FixedUpdate stops
        // refreshing time and the whole gap is counted at a later HandleFocusStart call.
        if (focused && !PlayAd.watchingAd)
        {
            evaluated = true;
            away += (int)(DateTime.Now - time).TotalSeconds;
            // mult is 1 whenever no warp is boosting speed, so the hourglass is not offered in the
            // middle of a warp.
            if (away >= 1 && mult == 1)
            {
                SetHourglass(true);
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        SaveLoad.LocalSave();
        // Clears old reminders first, so each pause leaves only the newly planned ones.
        NotificationManager.CancelAll();
        // Reminders are planned only as the app goes to the background, not when it resumes.
        if (pauseStatus && PlayerPrefs.GetInt("push") == 1)
        {
            // The first reminder fires when the offline cap (8 h plus Eternity) is reached. The 24
            // h one is skipped once that cap is 20 h or more, and the 48 h one is always planned;
            // with Eternity 0 they come at 8 h, 24 h and 48 h.
            double t = 8d + Controller.artifacts[Constants.C.A.Eternity].effect;
            NotificationManager.SendWithAppIcon(TimeSpan.FromHours(t),
                "Idle Universe",
                Constants.C.GetString("Notification"),
                Color.blue,
                NotificationIcon.Return);

            if(t < 20)
            NotificationManager.SendWithAppIcon(TimeSpan.FromHours(24),
                "Idle Universe",
                Constants.C.GetString("Notification2"),
                Color.blue,
                NotificationIcon.Return);

            NotificationManager.SendWithAppIcon(TimeSpan.FromHours(48),
    "Idle Universe",
    Constants.C.GetString("Notification3"),
    Color.blue,
    NotificationIcon.Return);
        }
    }
}
