/*
 * Turns large doubles into short display strings and keeps the saved notation choice. Awake builds
 * the two-letter suffix table and reads the preference, and the static Convert uses both, so Awake
 * must run before Convert gets values of 1e15 or more.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Converter : MonoBehaviour
{
    /// <summary>
    /// One entry per letter pair, 26 × 26 = 676, filled by Awake.
    /// </summary>
    public static String[] suffixes = new String[676];

    public static bool scienceNotation = false;

    public Text notationExample;

    private void Awake()
    {
        // Initializing from "aa" to "zz"
        int firstIndex = 0;
        int secondIndex = 0;

        for (char c1 = 'a'; c1 <= 'z'; c1++)
        {
            for (char c2 = 'a'; c2 <= 'z'; c2++)
            {
                // The table is row-major: 'b' then 'c' gives 26 × 1 + 2 = 28, so suffixes[28] is
                // "bc".
                suffixes[(26 * firstIndex) + secondIndex] = c1.ToString() + c2.ToString();
                secondIndex++;
            }
            firstIndex++;
            secondIndex = 0;
        }

        //Initialize notation
        if (!PlayerPrefs.HasKey("Notation"))
        {
            // A missing key is stored as 0, and neither scienceNotation nor the example text is
            // changed.
            PlayerPrefs.SetInt("Notation", 0);
            PlayerPrefs.Save();
        }
        else if (PlayerPrefs.GetInt("Notation") == 1)
        {
            scienceNotation = true;
            notationExample.text = "1.23e456";
        }
        else
        {
            scienceNotation = false;
            notationExample.text = "1.23ab";
        }
    }

    public static String Convert(double x)
    {
        int suffixIndex = 0;
        if (x < 1000)
        {
            x = Math.Round(x * 100) / 100;
            return x + String.Empty;
        }
        else if (x < Math.Pow(10, 6))
        {
            x /= 1000;
            x = Math.Round(x * 100) / 100;
            return x + "k";
        }
        else if (x < Math.Pow(10, 9))
        {
            x /= Math.Pow(10, 6);
            x = Math.Round(x * 100) / 100;
            return x + "M";
        }
        else if (x < Math.Pow(10, 12))
        {
            x /= Math.Pow(10, 9);
            x = Math.Round(x * 100) / 100;
            return x + "B";
        }
        else if (x < Math.Pow(10, 15))
        {
            x /= Math.Pow(10, 12);
            x = Math.Round(x * 100) / 100;
            return x + "T";
        }

        // From 1e15 upward, x is divided by ten until one digit is left before the point, counting
        // the exponent: 4.5e17 ends as 4.5 with suffixIndex 17.
        while (x >= 10)
        {
            x /= 10;
            suffixIndex++;
        }

        x = Math.Round(x * 100) / 100;
        if (scienceNotation)
        {
            return x + "e" + suffixIndex;
        }
        // Each letter step is one power of ten, offset by 15: 4.5e17 gives suffixes[2], so the
        // result is "4.5ac".
        return x + suffixes[suffixIndex - 15];
    }
}
