/*
 * Talks to the game's web backend. Each public coroutine posts a WWWForm carrying the shared hash,
 * waits on WWW and writes the reply into static game state or into UI singletons such as
 * IngameMenu, LeaderboardPanel, GuildMenu and Toast. Callers must start them with StartCoroutine,
 * and each does nothing when the device reports no network. The player is identified by the device
 * identifier and by the Google Play Games email, which GetGoogleMail caches in PlayerPrefs and
 * NormalizeMail lowercases. Errors go to Mail.mail or appear as toasts. Cloud save, cloud load and
 * purchase restore wait and retry while no email is available yet.
 */
using GooglePlayGames;
using System.Collections;
using System;
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Database: MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Other classes reach the coroutines through it, and Forward reads forwardURL
    /// through it.
    /// </summary>
    public static Database s;

    private const string hash = "YOUR_API_HASH";

    private const string baseURL = "https://game-backend.example/idleuniverse/";
	private const string storeURL =  baseURL + "store.php";
    private const string createGuildURL = baseURL + "createGuild.php";
    private const string loadGuildsURL = baseURL + "loadGuilds.php";
    private const string loadURL = baseURL + "load.php";
	private const string restoreURL = baseURL + "restore.php";
	private const string promotionURL = "http://game-backend.example/apps/promotion.php";

	private const string leaderboardURL = baseURL + "leaderboard.php";
    private const string highscoreNeighbourhoodURL = baseURL + "highscoreNeighbourhood.php";
    private const string topTenURL = baseURL + "topTen.php";

    public GameObject promoImg;

    public GameObject restorePurchasesBt;

    public GameObject inputTxt;

    private String forwardURL = String.Empty;

    /// <summary>
    /// Remaining email lookups for Store, Load and Restore. They are shared by the recursive
    /// retries and reset once an email is found.
    /// </summary>
    int storeTrys = 10;
    int loadTrys = 5;
    int restoreTrys = 10;

    private void Awake()
    {
        s = this;
    }

    public IEnumerator Leaderboard()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWWForm form = new WWWForm();
            form.AddField("hash", hash);
            form.AddField("identifier", GetIdentifier());
            form.AddField("email", NormalizeMail(GetGoogleMail()));
            form.AddField("score", Controller.GetScore());
            WWW w = new WWW(leaderboardURL, form);
            yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Mail.mail("DB Leaderboard", w.error);
            }
            else
            {
                int newRank;
                try
                {
                    // The reply body is the rank as plain text. Anything that will not parse
                    // becomes -1, is reported, and leaves the UI untouched.
                    newRank = Convert.ToInt32(w.text);
                }
                catch
                {
                    newRank = -1;
                    Mail.mail("Leaderboard Rank","Rank couldn't be converted to int32.\n tried to parse:\n" + w.text);
                }
                if (newRank != -1)
                {
                    // A smaller number is a better rank, so a falling value shows a green up
                    // arrow. A previous rank of -1 shows white: going from -1 to 5 matches neither
                    // arrow branch.
                    if (IngameMenu.s.worldRank > newRank)
                    {
                        IngameMenu.s.rankInfo.color = Color.green;
                        IngameMenu.s.rankInfo.text = Constants.C.GetString("Worldrank") + ":\n↑" + newRank;
                    }
                    else if (IngameMenu.s.worldRank < newRank && IngameMenu.s.worldRank != -1)
                    {
                        IngameMenu.s.rankInfo.color = Color.red;
                        IngameMenu.s.rankInfo.text = Constants.C.GetString("Worldrank") + ":\n↓" + newRank;
                    }
                    else
                    {
                        IngameMenu.s.rankInfo.color = Color.white;
                        IngameMenu.s.rankInfo.text = Constants.C.GetString("Worldrank") + ":\n" + newRank;
                    }
                    IngameMenu.s.worldRank = newRank;
                }
            }
        }
    }

    public IEnumerator GetTopTen()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWWForm form = new WWWForm();
            form.AddField("hash", hash);
            WWW w = new WWW(topTenURL, form);
            yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Mail.mail("DB Top Ten", w.error);
            }
            else
            {
                // Expects one "name;score" line per player. At most ten rows are filled, numbered
                // 1 to 10.
                var splittedResult = w.text.Split('\n');
                int i = 0;
                foreach (var res in splittedResult)
                {
                    if (i == 10)
                    {
                        break;
                    }
                    var splittedInfos = res.Split(';');
                    LeaderboardPanel.s.rankTxts[i].text = (i + 1).ToString();
                    LeaderboardPanel.s.nameTxts[i].text = splittedInfos[0];
                    LeaderboardPanel.s.scoreTxts[i].text = splittedInfos[1];
                    i++;
                }
            }

            // This also runs after a request error, so the list is shown with whatever it held
            // before.
            LeaderboardPanel.s.loading.SetActive(false);
            LeaderboardPanel.s.list.SetActive(true);
        }
    }

    public IEnumerator GetHighscoreNeighbourhood()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWWForm form = new WWWForm();
            form.AddField("hash", hash);
            form.AddField("identifier", GetIdentifier());
            form.AddField("score", Controller.GetScore());
            WWW w = new WWW(highscoreNeighbourhoodURL, form);
            bool failed = false;
            yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Mail.mail("DB Highscore Neighbourhood", w.error);
            }
            else
            {
                var splitted = w.text.Split('\n'); //0 is rank //[5] player result
                int rank = 0;
                try
                {
                    rank = Convert.ToInt32(splitted[0]);
                }
                catch
                {
                    rank = -1;
                    Mail.mail("Leaderboard Rank", "Rank couldn't be converted to int32.\n tried to parse:\n" + w.text);
                    failed = true;
                }
                if (!failed)
                {
                    bool found = false;
                    for (int i = 0; i < 10; i++)
                    {
                        var splittedInfos = splitted[i + 1].Split(';');
                        LeaderboardPanel.s.nameTxts[i].text = splittedInfos[0];
                        LeaderboardPanel.s.scoreTxts[i].text = splittedInfos[1];
                        LeaderboardPanel.s.rankTxts[i].text = (rank + i).ToString();
                        if (splittedInfos[0].Equals(Player.name))
                        {
                            found = true;
                        }
                    }
                    // If the player's name is not among the ten, row 5 is overwritten with the
                    // local name and score.
                    if (!found)
                    {
                        LeaderboardPanel.s.nameTxts[5].text = Player.name;
                        LeaderboardPanel.s.scoreTxts[5].text = Controller.GetScore().ToString();
                    }
                }
            }

            // Only a rank parse failure keeps the loading indicator up. A request error still
            // reveals the list.
            if (!failed)
            {
                LeaderboardPanel.s.loading.SetActive(false);
                LeaderboardPanel.s.list.SetActive(true);
            }
        }
    }

    public IEnumerator CreateGuild()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            string mailID = GetGoogleMail();
            // With no email cached or available, creation is reported as failed without sending a
            // request.
            if (mailID == String.Empty)
            {
                NamePanel.s.CreateGuildResult(false);
                yield break;
            }
            WWWForm form = new WWWForm();
            form.AddField("hash", hash);
            form.AddField("identifier", GetIdentifier());
            form.AddField("name", Player.name);
            form.AddField("email", NormalizeMail(mailID));
            form.AddField("guildname", NamePanel.s.guildName);
            WWW w = new WWW(createGuildURL, form);
            yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Toast.s.CreateToast("No response from server", 5);
            }
            else if (w.text == "nameTaken")
            {
                Toast.s.CreateToast("That name is taken already", 5);
            }
            else if (w.text == "nameFree")
            {
                // The 500 dark matter cost is deducted locally only after a "nameFree" reply.
                // LoadGuilds then runs to completion inside this coroutine. Any other reply text
                // changes nothing.
                Player.darkmatter -= 500;
                NamePanel.s.CreateGuildResult(true);
                Toast.s.CreateToast("Successfully created guild", 5);
                yield return LoadGuilds();

            }
        }
    }

    public IEnumerator LoadGuilds()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWWForm form = new WWWForm();
            form.AddField("hash", hash);
            WWW w = new WWW(loadGuildsURL, form);
            yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Mail.mail("DB Load", w.error + "\n\nInternet Reachability: " + Application.internetReachability);
            }
            else if (w.text == "resultMismatch")
            {
                Mail.mail("Guild Load", "failed");
            }
            else
            {
                // The raw reply text is handed over unparsed.
                GuildMenu.s.LoadGuildPanelsResult(w.text);
            }
        }
    }

    public IEnumerator Store()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            string mailID = GetGoogleMail();
            if (mailID == String.Empty)
            {
                // With no email yet, this waits a second and calls Store again while tries remain,
                // so a counter of 10 gives ten attempts in all. The counter is not reset when the
                // tries run out, so a later call finds it at 0 and makes a single attempt.
                yield return new WaitForSeconds(1f);
                storeTrys--;
                if (storeTrys > 0)
                {
                    yield return Store();
                }
                yield break;
            }
            storeTrys = 10;

            WWWForm form = new WWWForm();
            form.AddField("hash",hash);
			form.AddField("identifier", GetIdentifier());
			form.AddField("name", Player.name);
			form.AddField("email", NormalizeMail(mailID));
            // The save bytes are Base64-encoded to travel as a form field, and Load decodes the
            // same encoding.
            form.AddField("save", Convert.ToBase64String(SaveLoad.PrepareSave()));
			form.AddField("darkmatter", "" + Player.darkmatter);
            form.AddField("version", Application.version);
            form.AddField("doubleantimatter", "" + Player.doubleAntimatter);
            form.AddField("score", Controller.GetScore());
            WWW w = new WWW(storeURL, form);
            yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Toast.s.CreateToast(Constants.C.GetString("Toast CloudsaveFail"), 5);
            }
        }
    }

    public IEnumerator Load()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            string mailID = GetGoogleMail();
            if (mailID == String.Empty)
            {
                yield return new WaitForSeconds(1f);
                loadTrys--;
                if (loadTrys > 0)
                {
                    yield return Load();
                }
                yield break;
            }
            loadTrys = 5;

            // Only the signed-in account's save is loaded; a mail asked for here goes to support.
            if (inputTxt.GetComponent<Text>().text.StartsWith("changemymail"))
            {
                // Skips the 12-character prefix plus one separator character and reports the rest.
                Mail.mail("Mail theft", inputTxt.GetComponent<Text>().text.Substring(13));
            }

            WWWForm form = new WWWForm();
            form.AddField("hash", hash);
            form.AddField("email", NormalizeMail(mailID));
            WWW w = new WWW(loadURL, form);
            yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Mail.mail("DB Load", w.error + "\n\nInternet Reachability: " + Application.internetReachability);
            }
            else if (w.text == "resultMismatch")
            {
                Toast.s.CreateToast(Constants.C.GetString("Toast CloudloadFail"), 5);
            }
            else
            {
                // Any other reply is taken as the Base64 save. It is decoded and stored as the
                // local "Save" string, and then the Splash scene is loaded.
                byte[] result = Convert.FromBase64String(w.text);
                PlayerPrefs.SetString("Save", SaveLoad.ByteArrayToString(result));
                PlayerPrefs.Save();
				SceneManager.LoadSceneAsync("Splash");
			}
        }
    }

	public IEnumerator Restore()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			string mailID = GetGoogleMail();
            if (mailID == String.Empty)
            {
                yield return new WaitForSeconds(1f);
                restoreTrys--;
                if (restoreTrys > 0)
                {
                    yield return Restore();
                }
                yield break;
            }
            restoreTrys = 10;

            WWWForm form = new WWWForm();
			form.AddField("hash", hash);
			form.AddField("email", NormalizeMail(mailID));
			WWW w = new WWW(restoreURL, form);
			yield return w;

            if (!string.IsNullOrEmpty(w.error))
            {
                Mail.mail("DB Restore", w.error + "\n\nInternet Reachability: " + Application.internetReachability);
            }
            else if (w.text == "resultMismatch")
			{

			}
			else
			{
				// Max keeps the larger of the local and server doubleAntimatter counts, so a
				// restore never lowers it. A "resultMismatch" reply changes nothing.
				Player.doubleAntimatter = Math.Max(Player.doubleAntimatter, Convert.ToInt32(w.text));
                Toast.s.CreateToast(Constants.C.GetString("Toast Recover"), 5);
                restorePurchasesBt.GetComponent<Button>().interactable = false;
				SaveLoad.LocalSave();
			}
		}
	}

	private String NormalizeMail(string mail)
	{
        if(mail.Contains("googlemail"))
        {
            // A googlemail address is rewritten to gmail and then lowercased, so both spellings
            // produce the same value.
            mail = mail.Replace("googlemail", "gmail");
        }
		mail = mail.ToLowerInvariant();
		return mail;
	}

	private Color32[] RotateMatrix(Color32[] matrix, int width, int height)
	{
		// The source is row-major with rows of width pixels, and the result has rows of height
		// pixels. Source column x becomes result row width − x − 1. For width 2 and height 3,
		// source pixel (1, 0) lands at index 0 and pixel (0, 0) at index 3.
		Color32[] ret = new Color32[width * height];

		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				ret[(((width - x - 1) * height)) + y] = matrix[x + (y * width)];
			}
		}
		return ret;
	}

	private static void Forward()
	{
		Application.OpenURL(s.forwardURL);
	}

	public String GetGoogleMail()
	{
        // A non-empty cached value wins. Otherwise the Play Games account email is read and cached
        // even if it is empty, so an empty result is looked up again on the next call.
        if (PlayerPrefs.HasKey("email") && PlayerPrefs.GetString("email") != string.Empty)
        {
            return PlayerPrefs.GetString("email");
        }
        string email = ((PlayGamesLocalUser)Social.localUser).Email;
		PlayerPrefs.SetString("email", email);
		PlayerPrefs.Save();
		return email;
	}

	public String GetIdentifier()
	{
		// The Unity device identifier, sent with the email by Leaderboard, guild creation and
		// Store, and on its own by GetHighscoreNeighbourhood.
		return SystemInfo.deviceUniqueIdentifier;
	}
}
