/*
 * Runs the feedback panel. When VersionCheck.newest is false, the send button becomes an "Update"
 * button that opens Constants.C.GoogleURL. Otherwise the typed text is either a fixed command or
 * sent as feedback with the player's email.
 */
using GooglePlayGames;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class Feedback : MonoBehaviour
{
    public GameObject hint;

    public Button mailBt;

    public Text mailBtTxt;

    public Text inputTxt;

    public InputField inputField;

    public void FeedbackBt()
    {
        gameObject.transform.GetComponent<Animator>().SetTrigger("show");
        // When the build is out of date, the hint stays visible and input is locked, so only the
        // update action is offered.
        if(VersionCheck.newest)
        {
            hint.SetActive(false);
        }
        else
        {
            mailBtTxt.text = "Update";
            inputField.interactable = false;
        }
    }

    public void Close()
    {
        gameObject.transform.GetComponent<Animator>().SetTrigger("hide");
    }

    public void MailBt()
    {
        if(!VersionCheck.newest)
        {
            Application.OpenURL(Constants.C.GoogleURL);
            return;
        }
        string input = inputTxt.text;
        // Commands must match exactly, including case. "noti" is accepted and does nothing.
        if (input == "datcheattho")
        {
            Mail.mail("Cheater", "cheat activated\n" + ((PlayGamesLocalUser)Social.localUser).Email);
            for (int i = 0; i < 15; i++)
            {
                AbilityMenu.s.IncreaseAutoTap();
            }
            mailBtTxt.text = "Cheater";
        }
        else if (input == "resetmygame")
        {
            Player.adsRemoved = false;
            mailBtTxt.text = "Ads recovered";
        }
        else if(input == "show fps")
        {
            FPSOverlay.isActive = true;
        }
        else if(input == "spam ads")
        {
            PlayAd.s.adDelay = 0;
            PlayAd.adCooldown = 0;
        }else if(input == "noti")
        {
        }
        else
        {
            string gMail = Database.s.GetGoogleMail();
            // Feedback needs more than three characters and a known email. After one send, the
            // button and the field are locked.
            if (input.Length > 3 && gMail != string.Empty)
            {
                Mail.mail("Feedback", input, gMail);
                mailBt.GetComponent<Button>().interactable = false;
                inputField.interactable = false;
                mailBtTxt.text = "Mail sent";
            }
        }
    }
}
