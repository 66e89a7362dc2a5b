/*
 * Registers two scene builders with Host: "Splash" makes one object carrying the Splash component,
 * and "*" runs BuildGame. BuildGame puts the managers on a single GameManager object and creates
 * each screen as its own object. It then wires the objects that several parts must share, such as
 * the gravity container, the collider prefab, the menu controller's screen references and the
 * controller's sprite arrays. The screens are created first because the wiring reads fields from
 * them.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes in code, as the scene files would hold them: the splash, then the game
/// scene. Leaf elements are made by the engine stand-in on demand; only what must be one shared
/// object or has a size is set here.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("Splash", () => new GameObject("Splash").AddComponent<Splash>());
		Host.RegisterScene("*", BuildGame);
	}

	private static T Screen<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// Makes count child objects named name plus index (Rank0, Rank1, and so on). They are parented
	/// with worldPositionStays false, so their local values are kept. Their components are returned
	/// in creation order, and a count of 0 gives an empty array.
	/// </summary>
	private static T[] Children<T>(Transform parent, string name, int count) where T : Component
	{
		var list = new T[count];
		for (int i = 0; i < count; i++)
		{
			var go = new GameObject(name + i);
			go.transform.SetParent(parent, false);
			list[i] = go.AddComponent<T>();
		}
		return list;
	}

	private static void BuildGame()
	{
		var gameManager = new GameObject("GameManager");
		Controller controller = gameManager.AddComponent<Controller>();
		// Every type goes on the same GameManager object, which is why CollisionSystem and
		// Database are later fetched from it with GetComponent.
		foreach (Type t in new[] { typeof(SaveLoad), typeof(Converter), typeof(Database), typeof(GoogleAds), typeof(PlayAd), typeof(Shop), typeof(Toast),
			typeof(FloatTxt), typeof(ExceptionHandler), typeof(KeyboardInput), typeof(FPSOverlay), typeof(CollisionSystem) })
			gameManager.AddComponent(t);

		IngameMenu ingame = Screen<IngameMenu>("IngameMenu");
		TapBuilding tapBuilding = Screen<TapBuilding>("TapBuilding");
		HomeMenu home = Screen<HomeMenu>("HomeMenu");
		var musicGO = new GameObject("Music");
		AudioSource musicSource = musicGO.AddComponent<AudioSource>();
		musicGO.AddComponent<Music>().music = musicSource;
		PrestigeMenu prestige = Screen<PrestigeMenu>("PrestigeMenu");
		Screen<SingularityPanel>("SingularityPanel");
		ShopMenu shop = Screen<ShopMenu>("ShopMenu");
		AbilityMenu ability = Screen<AbilityMenu>("AbilityMenu");
		UpdateMenu update = Screen<UpdateMenu>("UpdateMenu");
		GuildMenu guild = Screen<GuildMenu>("GuildMenu");
		MenuControl menu = Screen<MenuControl>("MenuControl");
		Screen<InfoPanel>("InfoPanel");
		Screen<IdleReward>("IdleReward");
		OfferPanel offer = Screen<OfferPanel>("OfferPanel");
		NamePanel namePanel = Screen<NamePanel>("NamePanel");
		LeaderboardPanel leaderboard = Screen<LeaderboardPanel>("LeaderboardPanel");
		Screen<MyStats>("MyStats");
		Screen<TutorialPanel>("TutorialPanel");
		SystemMailPanel systemMail = Screen<SystemMailPanel>("SystemMailPanel");
		Children<SystemMailEntry>(systemMail.transform, "SystemMailEntry", 1);
		DailyReward dailyReward = Screen<DailyReward>("DailyReward");
		// The countdown's parameters fill the info text on its own object.
		dailyReward.param = dailyReward.info.gameObject.AddComponent<LocalizationParamsManager>();
		Animator daily = dailyReward.GetComponent<Animator>();
		daily.LeadsTo("show", "InfoShowAnim");
		daily.LeadsTo("hide", "Hidden");
		Feedback feedback = Screen<Feedback>("Feedback");

		// Shared objects
		var gravity = new GameObject("GravityContainer");
		// One container is shared: the play menu holds the GameObject, while the prestige menu and
		// collision system hold its transform. Colliders that CreateCollider instantiates there
		// are therefore the same objects those menus see.
		ingame.gravityContainer = gravity;
		prestige.gravityContainer = gravity.transform;
		CollisionSystem collisions = gameManager.GetComponent<CollisionSystem>();
		collisions.gravityContainer = gravity.transform;
		// CreateCollider reads GravityCollider and Image from each instance, so the prefab needs
		// both before any tap spawns one.
		GameObject colliderPrefab = Host.Prefab("Collider");
		colliderPrefab.AddComponent<Image>();
		colliderPrefab.AddComponent<Rigidbody2D>();
		colliderPrefab.AddComponent<GravityCollider>();
		collisions.colliderPrefab = colliderPrefab;

		menu.ingameMenu = ingame.gameObject;
		menu.homeMenu = home.gameObject;
		menu.prestigeMenu = prestige.gameObject;
		menu.shopMenu = shop.gameObject;
		menu.abilityMenu = ability.gameObject;
		menu.updateMenu = update.gameObject;
		menu.guildMenu = guild.gameObject;
		menu.achievementsMenu = new GameObject("AchievementsMenu");
		menu.buildingsPanel = ingame.buildingsPanel;
		menu.upgradesPanel = ingame.upgradesPanel;
		menu.namePanel = namePanel.gameObject;
		menu.offerPanel = offer.gameObject;
		menu.buildingsBt.gameObject.AddComponent<ClickSound>();

		// The tap building's buy button is the one the play screen enables by the matter held.
		ingame.tapBuyBt = tapBuilding.TF.Find("Cost").gameObject.AddComponent<Button>();
		// An achievement's reward button starts locked until its tier is reached.
		controller.achievementPF.transform.Find("Reward").GetComponent<Button>().interactable = false;
		controller.achievementsList = menu.achievementsMenu.transform;
		// One sprite per index is made, named Collider0 to Collider30; the divine power sprites
		// below follow the same pattern with 22 entries.
		controller.colliderSprites = new Sprite[31];
		for (int i = 0; i < 31; i++)
			controller.colliderSprites[i] = new Sprite { name = "Collider" + i };
		controller.divinePowerSprites = new Sprite[22];
		for (int i = 0; i < 22; i++)
			controller.divinePowerSprites[i] = new Sprite { name = "Artifact" + i };

		// The feedback text is the input field's own text.
		GameObject input = feedback.inputField.gameObject;
		feedback.inputTxt = input.GetComponent<Text>();
		// Feedback takes the Text component while Database takes the input's GameObject, so both
		// refer to one object.
		gameManager.GetComponent<Database>().inputTxt = input;

		// Three sets of ten texts are made under the same list, first the ranks, then the names,
		// then the scores, so index i in each array is row i.
		leaderboard.rankTxts = Children<Text>(leaderboard.list.transform, "Rank", 10);
		leaderboard.nameTxts = Children<Text>(leaderboard.list.transform, "Name", 10);
		leaderboard.scoreTxts = Children<Text>(leaderboard.list.transform, "Score", 10);
	}
}
