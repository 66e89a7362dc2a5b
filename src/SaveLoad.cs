/*
 * Keeps one savegame in PlayerPrefs under the key "Save". PrepareSave fills a Save5, serializes it
 * to XML and encrypts it with AES, and LocalSave stores the result as Base64. Load reverses these
 * steps through actualLoad. FixedUpdate saves on a countdown, and NamePanel and the offer panel
 * also call LocalSave and WipeSave directly.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class SaveLoad : MonoBehaviour
{
    private const String FILENAME = "/idleuniverse.dat";

    public static Boolean foundSavegame = false;
    /// <summary>
    /// The first autosave comes after 750 fixed steps and later ones every 1500; at Unity's default
    /// 0.02 s fixed step that is 15 s, then every 30 s.
    /// </summary>
    private int savetimer = 750;

    private void FixedUpdate()
    {
        savetimer--;
        if (savetimer <= 0)
        {
            savetimer = 1500;
            LocalSave();
        }
    }

    public static string GetSaveFilePath()
    {
        // The path is looked up in PlayerPrefs under the FILENAME key; when no path is stored
        // there, it falls back to persistentDataPath plus the file name.
        string path = PlayerPrefs.GetString(FILENAME);
        if(String.IsNullOrEmpty(path))
        {
            path = Application.persistentDataPath + FILENAME;
            PlayerPrefs.Save();
        }
        return path;
    }

    public static Byte[] PrepareSave()
    {
        Save5 save = new Save5();
        save.saveContent();
        MemoryStream stream = new MemoryStream();
        XmlSerializer xmls = new XmlSerializer(typeof(Save5));
        xmls.Serialize(stream, save);
        // This returns encrypted raw bytes; the callers do the Base64 encoding themselves.
        return AES.Encrypt(stream.ToArray());
    }

    static T Deserialize<T>(MemoryStream ms)
    {
        XmlSerializer xmls = new XmlSerializer(typeof(T));
        T res = (T) xmls.Deserialize(ms);
        return res;
    }

    static Byte[] StringToByteArray(String str)
    {
        return Convert.FromBase64String(str);
    }

    public static String ByteArrayToString(Byte[] arr)
    {
        return Convert.ToBase64String(arr);
    }

    /*
     * Saves locally in PlayerPrefs
     */
    public static void LocalSave()
    {
        // The save runs as a coroutine on the Controller instance because a static method cannot
        // start one itself; the whole save happens in its first step, before the yield.
        Controller.s.StartCoroutine(AsyncLocalSave());
    }

    public static IEnumerator AsyncLocalSave()
    {
        String data = ByteArrayToString(PrepareSave());
        PlayerPrefs.SetString("Save", data);
        PlayerPrefs.Save();
        yield return null;
    }

    /*
     * Loads from PlayerPrefs
     */
    public static void Load()
    {
        if (PlayerPrefs.HasKey("Save"))
        {
            // The stored string is Base64-decoded here, so actualLoad receives bytes that are
            // still encrypted.
            Byte[] data = StringToByteArray(PlayerPrefs.GetString("Save"));
            actualLoad(data);
            // This is set whenever the key exists, whether or not actualLoad restored anything.
            foundSavegame = true;
        }
        else
        {
            foundSavegame = false;
        }
    }

    private static void actualLoad(Byte[] data) //data - encrypted AND encoded(Base64) version of Save
    {
        try
        {
            data = AES.Decrypt(data);
        }
        catch(Exception e)
        {
            Mail.mail("Decryption", "Decryption impossible: " + e);
            // When decryption fails, the stored save is deleted and WipeSave quits the
            // application.
            WipeSave();
            Toast.s.CreateToast("The decryption of your savegame failed. Please contact us to resolve the issue.", 10.0f);
            return;
        }
        MemoryStream stream = new MemoryStream(data);

        stream.Seek(0, SeekOrigin.Begin);

        try
        {
            Save5 save = Deserialize<Save5>(stream);
            save.loadContent();
        } catch (Exception e)
        {
            // Deserialization or load errors are only mailed; the stored save is kept, and
            // loadContent may already have written part of the state.
            Mail.mail("Loader", e.Message);
        }
    }

    /*
     * Deletes the save game and quits 
     */
    public static void WipeSave()
    {
        // The key is deleted and PlayerPrefs flushed before quitting, so the next start finds no
        // save.
        PlayerPrefs.DeleteKey("Save");
        PlayerPrefs.Save();
        Application.Quit();
    }
}
