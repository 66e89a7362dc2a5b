/*
 * Holds the player's currencies, lifetime statistics and production multipliers as static state.
 * The Change methods keep the all-time totals in step and refresh the menus that depend on them.
 */
using System;

public class Player
{
    public static string name = "God of Taps";
    public static double matter;
    public static double antimatter;
    public static double darkmatter;
    public static double matterAlltime;
    public static double matterThisRun;
    public static double antimatterAlltime;
    public static int upgradePoints;
    public static int doubleAntimatter; //1 = +20%, 2 = 100%, 3 = 400%, 4 = 900%

    public static bool adsRemoved = true;

    //--ACHIEVEMENTS--
    public static int tapsAlltime;
    public static int collapsedAlltime;
    public static int singularityLvl;
    public static int singularityExp;
    public static double upgradePointsAlltime;
    public static double timewarpAlltime;
    public static double critColsAlltime;
    public static double rapidColsAlltime;
    public static double critTapsAlltime;
    public static int achievsOwned;

    public static bool inGuild;

    /// <summary>
    /// Negative amounts (spending) lower matter but never the all-time or per-run totals; adding
    /// -50 leaves matterAlltime unchanged.
    /// </summary>
    public static void ChangeMatter(double add)
    {
        matter += add;
        if (add > 0)
        {
            matterAlltime += add;
            matterThisRun += add;
        }
    }

    public static void ChangeAntimatter(double add)
    {
        antimatter += add;
        if (add > 0)
        {
            antimatterAlltime += add;
        }
        // This needs the PrestigeMenu singleton to exist before antimatter ever changes.
        PrestigeMenu.s.CheckUpgradable();
        PrestigeMenu.s.UpdateAntimatterBonus();
    }

    public static void ChangeDarkMatter(double amount)
    {
        // Dark matter has no all-time total, and the sound plays for negative amounts too.
        darkmatter += amount;
        Music.s.PlayDarkMatter();
        AbilityMenu.s.UpdateButtons();
    }

    public static double GetBonusFromAntimatter()
    {
        // With 0 antimatter the bonus is 1, with 99 it is 3, and with 999 it is 4.
        return 1 + Math.Log10(1 + antimatter);
    }

    public static double GetBonusFromSingularity()
    {
        // Level 2 gives 2.0.
        return 1+ 0.5 * singularityLvl;
    }

    public static double GetBonusFromAchievements()
    {
        return 1 + (0.01 * achievsOwned);
    }

    /// <summary>
    /// For example, 99 antimatter, singularity level 2 and 10 achievements give 3 × 2 × 1.1 = 6.6.
    /// </summary>
    public static double GetAllProdBoni()
    {
        return GetBonusFromAntimatter() * GetBonusFromSingularity() * GetBonusFromAchievements();
    }
}
