/*
 * Copies three ready-formatted strings into the panel's name, level and member labels; callers add
 * any prefix or suffix, such as GuildMenu's "Lvl. " and "/25".
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleAndroidNotifications;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Security;

public class GuildPanel : MonoBehaviour
{
    public Text guildName;
    public Text level;
    public Text members;

    public void Init(string name, string lvl, string membrs)
    {
        guildName.text = name;
        level.text = lvl;
        members.text = membrs;
    }
}
