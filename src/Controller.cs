using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Constants;

/// <summary>
/// Game manager on the object named GameManager. Holds the buildings, upgrades, artifacts and
/// achievements, loads the save, builds their rows and ticks the buildings.
/// </summary>
public class Controller : MonoBehaviour
{
	public static Controller s;
	public static Building[] buildings;
	public static Upgrade[] upgrades;
	public static Artifact[] artifacts;
	public static Achievement[] achievs;
	public static int highestBought = -1;
	public static int highestEverBought = -1;
	public static bool rated;
	/// <summary>
	/// Counts FixedUpdate steps, 50 a second.
	/// </summary>
	public static int timer;
	private static bool upgradePointsListed = false;

	//Placeholder ids of the 30 new-collider achievements
	public static readonly string[] GPGAchievements = new string[30];

	//Scene
	public Sprite[] colliderSprites;
	public Sprite[] divinePowerSprites;
	public GameObject[] buildingGOs;
	public Transform canvas;
	public Transform achievementsList;
	public GameObject optionsInfoBt;
	public GameObject achievementsInfoBt;
	public Text achievsOwned;
	public Text achievsInfo;
	public float gravityColliderOffset = 540;
	//Row prefabs
	public BuildingGO buildingPF;
	public GameObject upgradePF;
	public ArtifactGO artifactPF;
	public GameObject achievementPF;

	/// <summary>
	/// Seconds left of the chrono (double speed) and paradox (double production) buffs.
	/// </summary>
	[HideInInspector]
	public int chronoBuff, paradoxBuff;

	private void Awake()
	{
		s = this;
		// The milestones after 10, 25, 50 are appended once per process.
		if (!upgradePointsListed)
		{
			C.addToList();
			upgradePointsListed = true;
		}
		for (int i = 0; i < GPGAchievements.Length; i++)
			GPGAchievements[i] = "ACHIEVEMENT_NEW_COLLIDER_" + (i + 1);

		buildings = new Building[C.COLLIDER];
		for (int i = 0; i < C.COLLIDER; i++)
			buildings[i] = new Building(i, C.GetString("Coll" + i));

		// Upgrades in C.U order: the percent each level adds
		double[] upgradeIncrease = {10, 5, 5, 1, 1, 1, 10, 10, 10};
		upgrades = new Upgrade[C.UPGRADES];
		for (int i = 0; i < C.UPGRADES; i++)
			upgrades[i] = new Upgrade(i, "+" + upgradeIncrease[i] + "% ", "UpgradeBt" + i, "UpgradeList" + i, upgradeIncrease[i]);

		// Artifacts in C.A order: the effect each level adds and the price factor per level
		double[] artifactIncrease = {10, 10, 5, 5, 5, 1, 5, 1000, 1, 1, 2, 1, 10, 1, 10, 1, 10, 1, 10, 1, 30, 30};
		double[] artifactPriceFac = {1.5, 1.5, 1.5, 1.5, 1.5, 1.6, 1.5, 1.5, 1.6, 1.6, 1.6, 2, 1.5, 1.6, 1.5, 1.6, 1.5, 1.6, 1.5, 1.6, 1.5, 1.5};
		artifacts = new Artifact[C.DIVINE_POWERS];
		for (int i = 0; i < C.DIVINE_POWERS; i++)
			artifacts[i] = new Artifact(i, C.GetString("Artifact" + i), "ArtifactInfo" + i, artifactIncrease[i], artifactPriceFac[i]);

		// Achievement tiers: 0 taps, 1 to 31 buildings, then implosions, artifacts, singularity
		// level, upgrade points, matter, antimatter, time warp hours, mighty and rapid colliders
		// and critical taps
		double[] buildingTiers = {10, 50, 100, 250, 500};
		double[][] tiers = {
			new double[] {100, 1000, 10000, 100000, 1000000},
			new double[] {1, 5, 10, 25, 50},
			new double[] {1, 5, 10, 15, 22},
			new double[] {1, 2, 5, 10, 20},
			new double[] {10, 50, 100, 500, 1000},
			new double[] {1e6, 1e9, 1e12, 1e15, 1e18},
			new double[] {10, 1e3, 1e5, 1e7, 1e9},
			new double[] {1, 10, 50, 100, 500},
			new double[] {10, 100, 1000, 10000, 100000},
			new double[] {10, 100, 1000, 10000, 100000},
			new double[] {10, 100, 1000, 10000, 100000}};
		achievs = new Achievement[C.ACHIEVEMENTS];
		for (int i = 0; i < C.ACHIEVEMENTS; i++)
		{
			double[] required = i == 0 ? tiers[0] : i <= C.COLLIDER ? buildingTiers : tiers[i - C.COLLIDER];
			achievs[i] = new Achievement(i, C.GetString("Achievement" + i), new List<double>(required), new List<int>{5, 10, 20, 40, 80});
			achievs[i].description = C.GetString("AchievementInfo" + i);
		}
	}

	private void Start()
	{
		SaveLoad.Load();

		buildingGOs = new GameObject[C.COLLIDER];
		for (int i = 0; i < C.COLLIDER; i++)
		{
			buildings[i].GO = Instantiate(buildingPF, IngameMenu.s.buildingsContainer.transform);
			buildingGOs[i] = buildings[i].GO.gameObject;
			buildings[i].build();
		}
		for (int i = 0; i < C.UPGRADES; i++)
		{
			upgrades[i].GO = Instantiate(upgradePF);
			upgrades[i].build(i);
		}
		for (int i = 0; i < C.DIVINE_POWERS; i++)
		{
			artifacts[i].GO = Instantiate(artifactPF, PrestigeMenu.s.divinePowerList.transform);
			artifacts[i].build(i);
			artifacts[i].updateArtifactMaxed();
		}
		for (int i = 0; i < C.ACHIEVEMENTS; i++)
		{
			achievs[i].GO = Instantiate(achievementPF);
			achievs[i].build(i);
			// Building achievements show once their building is revealed.
			achievs[i].GO.SetActive(i == 0 || i > C.COLLIDER || i - 1 <= highestBought + 1);
			achievs[i].updateProgress();
		}

		TapBuilding.updateTapBuilding();
		IngameMenu.s.changeUpgradePoints(0);
		PrestigeMenu.s.UpdateArtifactInfo();
		if (!SaveLoad.foundSavegame)
			TutorialPanel.s.Blink();
		DailyReward.s.checkReady(true);
	}

	private void Update()
	{
		foreach (Building b in buildings)
			b.tick();
	}

	private void FixedUpdate()
	{
		timer++;
		if (timer % 50 == 0)
		{
			if (chronoBuff > 0)
				chronoBuff--;
			if (paradoxBuff > 0)
				paradoxBuff--;
		}
		// Cloud save on the autosave rhythm, when it is switched on and the player is signed in.
		if (timer % 1500 == 0 && PlayerPrefs.GetInt("cloudsave") == 1 && PlayGamesPlatform.Instance.IsAuthenticated())
			StartCoroutine(Database.s.Store());
	}

	public double GetMightyChance()
	{
		return upgrades[C.U.Mighty].effect + artifacts[C.A.Mighty].effect;
	}

	public double GetMightyDmg()
	{
		return upgrades[C.U.MightyDmg].effect + artifacts[C.A.MightyDmg].effect;
	}

	public double GetRapidChance()
	{
		return upgrades[C.U.Rapid].effect + artifacts[C.A.Rapid].effect;
	}

	public double GetRapidDmg()
	{
		return upgrades[C.U.RapidDmg].effect + artifacts[C.A.RapidDmg].effect;
	}

	public double GetTapCritChance()
	{
		return upgrades[C.U.TapCrit].effect + artifacts[C.A.TapCrit].effect;
	}

	public double GetTapCritDmg()
	{
		return upgrades[C.U.TapCritProd].effect + artifacts[C.A.TapCritProd].effect;
	}

	/// <summary>
	/// Ten minutes of idle production, at least 1000.
	/// </summary>
	public double GetMatterOffer()
	{
		return System.Math.Max(1000, 600 * IngameMenu.idlePerSecond);
	}

	/// <summary>
	/// The sum of owned over all buildings.
	/// </summary>
	public static int GetScore()
	{
		int score = 0;
		foreach (Building b in buildings)
			score += b.owned;
		return score;
	}

	public static int findNextGoal(int owned)
	{
		foreach (int goal in C.upgradePointList)
			if (goal > owned)
				return goal;
		return C.upgradePointList[C.upgradePointList.Count - 1];
	}

	public static int findExistingGoal(int owned)
	{
		int existing = 0;
		foreach (int goal in C.upgradePointList)
			if (goal <= owned)
				existing = goal;
		return existing;
	}

	public static bool checkUpgradePoint(int owned)
	{
		return C.upgradePointList.Contains(owned);
	}

	public void MyAuthenticate()
	{
		HomeMenu.connectGPG();
		Social.localUser.Authenticate((bool success) => {
			IngameMenu.s.loginBt.SetActive(!success);
		});
	}

	public void FlashArtifact(int id)
	{
		artifacts[id].GO.GetComponent<Animator>().SetTrigger("Flash");
	}
}
