/*
 * Drives the leaderboard panel's two views: opening the panel or pressing the player button loads
 * scores around the player, and the top-ten button loads the top ten. Each switch disables the
 * button for the view being loaded and enables the other. The loading indicator replaces the list
 * while a Database coroutine fetches the data.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPanel : MonoBehaviour
{
    public static LeaderboardPanel s;
    public Text[] rankTxts;
    public Text[] nameTxts;
    public Text[] scoreTxts;
    public Button topTenBt;
    public Button playerBt;
    public GameObject list;
    public GameObject loading;

    void Awake()
    {
        s = this;
    }

    /// <summary>
    /// Opens on the view around the player, so the player button starts disabled.
    /// </summary>
    public void Show()
    {                //show leaderboard panel
        s.GetComponent<Animator>().SetTrigger("show");
        playerBt.interactable = false;
        topTenBt.interactable = true;
        loading.SetActive(true);
        list.SetActive(false);
        StartCoroutine(Database.s.GetHighscoreNeighbourhood());
    }

    public void Close()
    {                   //close leaderboard panel
        s.GetComponent<Animator>().SetTrigger("hide");
    }

    public void TopTenBt()
    {
        playerBt.interactable = true;
        topTenBt.interactable = false;
        loading.SetActive(true);
        list.SetActive(false);
        StartCoroutine(Database.s.GetTopTen());
    }

    public void PlayerBt()
    {
        topTenBt.interactable = true;
        playerBt.interactable = false;
        loading.SetActive(true);
        list.SetActive(false);
        StartCoroutine(Database.s.GetHighscoreNeighbourhood());
    }
}
