/*
 * Lists guilds as panels built from a newline-separated text result, and disables the create-guild
 * button for players with 500 or less dark matter or already in a guild.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class GuildMenu : MonoBehaviour
{
    public static GuildMenu s;
    public Button createGuildBt;
    public Transform guildsTF;
    public GameObject guildPanelPF;
    // Use this for initialization
    void Awake()
    {
        s = this;
    }

    void Start()
    {

    }

    void Update()
    {
        // Only turns the button off; nothing in this class turns it back on.
        if (Player.darkmatter <= 500 || Player.inGuild)
        {
            createGuildBt.interactable = false;
        }
    }

    public void LoadGuildPanelsResult(string text)
    {
        foreach (Transform child in guildsTF)
        {
            Destroy(child.gameObject);
        }
        // Each nonempty line needs three ';'-separated fields, e.g. "Stars;3;12" gives "Stars",
        // "Lvl. 3", "12/25". A shorter line throws IndexOutOfRangeException, and empty lines, such
        // as one after a trailing newline, are skipped.
        string[] guildStrings = text.Split('\n');
        foreach (string guild in guildStrings)
        {
            if (guild == string.Empty) continue;
            GameObject panel = Instantiate(guildPanelPF);
            panel.transform.SetParent(guildsTF, false);
            string[] info = guild.Split(';');
            panel.GetComponent<GuildPanel>().Init(info[0], "Lvl. " + info[1], info[2] +"/25");
        }
    }

    public void FindGuildBt()
    {
        StartCoroutine(Database.s.LoadGuilds());
    }
    
    public void FightBossBt()
    {
    }

    public void MembersBt()
    {
    }
}
