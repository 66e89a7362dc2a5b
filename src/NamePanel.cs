/*
 * Shows one popup that collects either the player's name or a new guild's name, depending on which
 * button opened it. Both modes reuse the same field, accept button and Animator "active" flag, and
 * AcceptName sends the entered text where the mode flag says.
 */
using UnityEngine;
using UnityEngine.UI;

public class NamePanel : MonoBehaviour
{
    public static NamePanel s;

    public Button acceptBt;
    public InputField nameField;
    public Text instructions;

    /// <summary>
    /// False means player-name mode and true means guild mode; EditNameBt and CreateGuildBt set it,
    /// and AcceptName reads it.
    /// </summary>
    bool guildSelect = false;
    [HideInInspector]
    public string guildName = string.Empty;

    void Awake()
    {
        s = this;
    }

    public void EditNameBt()
    {
        guildSelect = false;
        instructions.text = Constants.C.GetString("NameInfo");
        nameField.text = string.Empty;
        // The field was just cleared, so the button stays off until OnValueChanged sees a valid
        // length.
        acceptBt.interactable = false;
        GetComponent<Animator>().SetBool("active", true);
    }

    public void CreateGuildBt()
    {
        guildSelect = true;
        instructions.text = "Please select a guild name";
        nameField.text = string.Empty;
        acceptBt.interactable = false;
        GetComponent<Animator>().SetBool("active", true);
    }

    public void Close()
    {
        GetComponent<Animator>().SetBool("active", false);
    }

    public void AcceptName()
    {
        string name = nameField.GetComponent<InputField>().text;
        if (!guildSelect)
        {
            Player.name = name;
            TapBuilding.updateTapBuilding();
            GetComponent<Animator>().SetBool("active", false);
            SaveLoad.LocalSave();
        } else {
            // The panel stays open in this branch, unlike the player-name branch, and
            // CreateGuildResult closes it.
            guildName = name;
            StartCoroutine(Database.s.CreateGuild());
        }
    }

    public void OnValueChanged()
    {
        // Valid lengths are 3 to 12 inclusive: "Ab" (2) disables the button, "Abc" (3) enables it,
        // and a 13-character name disables it.
        if (nameField.text.Length < 3 || nameField.text.Length > 12)
        {
            acceptBt.interactable = false;
        }
        else
        {
            acceptBt.interactable = true;
        }
    }

    public void CreateGuildResult(bool success)
    {
        GetComponent<Animator>().SetBool("active", false);
    }
}
