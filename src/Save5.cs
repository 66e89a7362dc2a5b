/*
 * Holds a serializable snapshot of the game's static state. saveContent copies values from Player,
 * Controller, the menus, TapBuilding and DailyReward into the public fields. loadContent writes
 * them back and then calls postLoad to rebuild values and UI derived from them. Some field names
 * differ from their sources: ultimatumLvl holds Player.singularityLvl, hardCollisionTimer holds
 * AbilityMenu.doubleProdTimer, and fastCollisionTimer holds doubleSpeedTimer.
 */
using System;
using UnityEngine.UI;

public class Save5
{
    public int version = 5; //Version of the savegame
    public DateTime time; //Current time
    public int away;

    //Basic game data
    public Double matter;
    public Double antimatter;
    public Double darkmatter;

    public Double matterAllTime;
    public Double matterThisRun;
    public Double antimatterAllTime;

    public int upgradePoints;
    public String playerName;
    public int ultimatumLvl;
    public int ultimatumExp;

    public int tapsAlltime;
    public int collapsedAlltime;
    public Double upgradePointsAlltime;
    public Double timewarpAlltime;
    public Double critColsAlltime;
    public Double rapidColsAlltime;
    public Double critTapsAlltime;
    public int achievsOwned;

    public float implodeCD;

    //Array of all buildings ordered by id
    public Building[] buildings;
    public Upgrade[] upgrades;
    public Artifact[] artifacts;
    public Achievement[] achievs;

    //Other code saves
    public int doubleAntimatter;
    public Boolean removeAds;

    /// <summary>
    /// When XmlSerializer reads a save that lacks one of these elements, the field keeps its
    /// initializer value, such as -1 here.
    /// </summary>
    public int highestEverBought = -1;
    public int highestBought;
    public bool rated;

    public int tapOwned = 0;
    public int tapUpgrades = 0;

    public int autotapping;
    public int multitapping;
    public int hardCollisionTimer;
    public int fastCollisionTimer;
    public int betterTapTimer;
    public DateTime dailyRewardTime;
    public int rewardDay;

    public int[] choices = new int[3] { -1, -1, -1 };
    public bool upgrading;
    public int upgradeRemainer;

    public float warpTime;
    public float warpedTime;

    public void saveContent()
    {
        version = 5;
        // On load this value goes back into IdleReward.time.
        time = DateTime.Now;
        away = IdleReward.away;

        ////BASIC INFORMATION FROM PLAYER
        matter = Player.matter;
        antimatter = Player.antimatter;
        darkmatter = Player.darkmatter;
        matterAllTime = Player.matterAlltime;
        matterThisRun = Player.matterThisRun;
        antimatterAllTime = Player.antimatterAlltime;
        doubleAntimatter = Player.doubleAntimatter;
        removeAds = Player.adsRemoved;

        upgradePoints = Player.upgradePoints;
        playerName = Player.name;
        ultimatumLvl = Player.singularityLvl;
        ultimatumExp = Player.singularityExp;

        tapsAlltime = Player.tapsAlltime;
        collapsedAlltime = Player.collapsedAlltime;
        upgradePointsAlltime = Player.upgradePointsAlltime;
        timewarpAlltime = Player.timewarpAlltime;
        critColsAlltime = Player.critColsAlltime;
        rapidColsAlltime = Player.rapidColsAlltime;
        critTapsAlltime = Player.critTapsAlltime;
        achievsOwned = Player.achievsOwned;

        // PrestigeMenu.s must exist when a save is taken.
        implodeCD = PrestigeMenu.s.implodeCD;

        // These assign references to the live arrays, not copies, so the serializer writes their
        // contents as they are at serialization time.
        buildings = Controller.buildings;
        upgrades = Controller.upgrades;
        artifacts = Controller.artifacts;
        achievs = Controller.achievs;

        highestBought = Controller.highestBought;
        highestEverBought = Controller.highestEverBought;
        rated = Controller.rated;

        tapOwned = TapBuilding.owned;
        tapUpgrades = TapBuilding.tapUpgrades;

        autotapping = AbilityMenu.autotapping;
        multitapping = AbilityMenu.multitapping;
        hardCollisionTimer = AbilityMenu.doubleProdTimer;
        fastCollisionTimer = AbilityMenu.doubleSpeedTimer;
        betterTapTimer = AbilityMenu.doubleTapTimer;
        dailyRewardTime = DailyReward.dailyRewardTime;
        rewardDay = DailyReward.rewardDay;

        // The values are copied element by element into this object's own three-element array.
        choices[0] = IngameMenu.choices[0];
        choices[1] = IngameMenu.choices[1];
        choices[2] = IngameMenu.choices[2];
        upgrading = IngameMenu.upgrading;
        upgradeRemainer = IngameMenu.upgradeRemainer;

    }

    public void loadContent()
    {
        // The restore order matters: scalar state and the buildings, upgrades and artifacts all
        // come before postLoad, which reads them.
        IdleReward.time = time;
        IdleReward.away = away;

        Player.matter = matter;
        Player.antimatter = antimatter;
        Player.darkmatter = darkmatter;

        Player.matterAlltime = matterAllTime;
        Player.matterThisRun = matterThisRun;
        Player.antimatterAlltime = antimatterAllTime;
        Player.doubleAntimatter = doubleAntimatter;
        Player.adsRemoved = removeAds;
        Player.upgradePoints = upgradePoints;
        Player.name = playerName;
        Player.singularityLvl = ultimatumLvl;
        Player.singularityExp = ultimatumExp;

        Player.tapsAlltime = tapsAlltime;
        Player.collapsedAlltime = collapsedAlltime;
        Player.upgradePointsAlltime = upgradePointsAlltime;
        Player.timewarpAlltime = timewarpAlltime;
        Player.critColsAlltime = critColsAlltime;
        Player.rapidColsAlltime = rapidColsAlltime;
        Player.critTapsAlltime = critTapsAlltime;
        Player.achievsOwned = achievsOwned;

        PrestigeMenu.s.implodeCD = implodeCD;

        Controller.highestBought = highestBought;
        Controller.highestEverBought = highestEverBought;

        // Each saved entry is placed by its own id rather than its array position, so every saved
        // id must be a valid index into the live array; only achievs is checked for null.
        foreach (Building b in buildings)
        {
            Controller.buildings[b.id].load(b);
        }

        foreach (Upgrade u in upgrades)
        {
            Controller.upgrades[u.id].load(u);
        }

        foreach(Artifact a in artifacts)
        {
            Controller.artifacts[a.id].load(a);
        }

        foreach(Artifact a in artifacts) //loading and updating the cost of the artifacts have to be separated (load obv. happens first)
        {
            Controller.artifacts[a.id].updateCost();
        }

        // A save without an achievements element leaves achievs null, and the achievements are
        // then left as they are.
        if (achievs != null)
        {
            foreach (Achievement a in achievs)
            {
                Controller.achievs[a.id].load(a);
            }
        }
        Controller.rated = rated;

        TapBuilding.owned = tapOwned;
        TapBuilding.tapUpgrades = tapUpgrades;
        AbilityMenu.autotapping = autotapping;
        AbilityMenu.multitapping = multitapping;
        AbilityMenu.doubleProdTimer = hardCollisionTimer;
        AbilityMenu.doubleSpeedTimer = fastCollisionTimer;
        AbilityMenu.doubleTapTimer = betterTapTimer;
        DailyReward.dailyRewardTime = dailyRewardTime;
        DailyReward.rewardDay = rewardDay;

        IngameMenu.choices[0] = choices[0];
        IngameMenu.choices[1] = choices[1];
        IngameMenu.choices[2] = choices[2];
        IngameMenu.upgrading = upgrading;
        IngameMenu.upgradeRemainer = upgradeRemainer;
        // postLoad runs last because it reads the Player, Controller and IngameMenu values
        // restored above.
        postLoad();
    }

    public void postLoad()
    {
        //update all UI components which are NOT handled by prestige/unlockart ecetera
        IngameMenu.s.upgradePointsLb.text = "Upgrades: " + Player.upgradePoints;
        // The owned count is recomputed from the unlocked flags of the artifacts rather
        // than saved.
        PrestigeMenu.ownedArtifacts = 0;
        for (int i = 0; i < Constants.C.DIVINE_POWERS; i++)
        {
            if (Controller.artifacts[i].unlocked)
            {
                PrestigeMenu.ownedArtifacts++;
            }
        }
        PrestigeMenu.s.UpdateArtifactInfo();

        // While an upgrade choice is pending, all three buttons are re-enabled and each shows the
        // text of the upgrade at its stored choice index. These are the same values just copied
        // into IngameMenu.choices.
        if(IngameMenu.upgrading)
        {
            IngameMenu.s.upgrade1Bt.GetComponent<Button>().interactable = true;
            IngameMenu.s.upgrade2Bt.GetComponent<Button>().interactable = true;
            IngameMenu.s.upgrade3Bt.GetComponent<Button>().interactable = true;
            for (int i = 0; i < 3; i++)
            {
                if (i == 0)
                {
                    IngameMenu.s.option1Txt.text = Controller.upgrades[choices[i]].buttonTxt;
                }
                else if (i == 1)
                {
                    IngameMenu.s.option2Txt.text = Controller.upgrades[choices[i]].buttonTxt;
                }
                else
                {
                    IngameMenu.s.option3Txt.text = Controller.upgrades[choices[i]].buttonTxt;
                }
            }
        }

        // Each building's time is recalculated only after the buildings, upgrades and artifacts
        // have all been restored.
        foreach (Building b in Controller.buildings)
        {
            b.recalcTime();
        }
    }
}
