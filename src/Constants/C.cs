/*
 * Holds game-wide constants: tuning factors, UI sizes, colors, store links, enums for menu, buy
 * and offer choices, and the index tables A and U. The one mutable piece is upgradePointList,
 * which starts as 10, 25, 50 and grows only when addToList runs; GetString passes keys to I2
 * Localization.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace Constants
{
	public class C
	{
		public const int COLLIDER = 31;
		public const int DIVINE_POWERS = 22;
		public const int UPGRADES = 9;
		public const int ACHIEVEMENTS = 42;

		public enum BuyOption {One, Ten, Hundred, Max};
		public enum MenuStates {Buildings, Upgrades, Options, Prestige, Shop, Abilities, Update, Achievements, Guild};

		/// <summary>
		/// Constant indices 0 to 21, one distinct slot per name.
		/// </summary>
		public struct A {
			#region indexmap
			public const int Tap			= 0;
			public const int Prod			= 1;
			public const int Cost			= 2;
			public const int Speed			= 3;
			public const int Idle			= 4;
			public const int Dual			= 5;
			public const int Anti			= 6;
			public const int Recov			= 7;
			public const int Improv			= 8;
			public const int Preserv		= 9;
			public const int Sustain		= 10;
			public const int Eternity		= 11;
			public const int Luck			= 12;
			public const int TapCrit		= 13;
			public const int TapCritProd	= 14;
			public const int Mighty			= 15;
			public const int MightyDmg		= 16;
			public const int Rapid			= 17;
			public const int RapidDmg		= 18;
			public const int Gift			= 19;
			public const int Chrono			= 20;
			public const int Paradox		= 21;
			#endregion
		}

		public const double TAPCOSTINCFAC		= 1.045;
		public const double TAPCOSTLININCFAC	= 0.3;
		public const double TAPPRODINCFAC		= 1.028;

		public const double AUTOPRODUPGRADE		= 2;
		public const double IDLEEFFECTIVITY		= 0.25;

		public const double NEWARTIFACTCOSTINC	= 10.275;

		public const string GoogleURL			= "market://details?id=com.branevan.idleuniverse";
		public const string AppleURL			= "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=APPLE_APP_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";

		public const int XRANGE				= 900;
		public const int YRANGE				= 500;

		public const int YPOS				= 620;
		/// <summary>
		/// Static rather than const, so code can change it at runtime.
		/// </summary>
		public static int SLIDERW			= 1050;
		public const int SLIDERH			= 36;
		public const int LVLSLIDERW			= 230;
		public const int LVLSLIDERH			= 70;

		/// <summary>
		/// Each channel is a hex byte divided by 255 to give Unity's 0–1 range, so 0xEA gives about
		/// 0.918; alpha defaults to 1.
		/// </summary>
		public static readonly Color myOrange			= new Color(0xEA/(float)255, 0x75/(float)255, 0x25/(float)255);
		public static readonly Color myLightPetrol		= new Color(0x31/(float)255, 0x57/(float)255, 0x6F/(float)255);
		/// <summary>
		/// White at half alpha.
		/// </summary>
		public static readonly Color myDisabledButton	= new Color(1, 1, 1, 0.5f);

		public static readonly Color myPetrol			= new Color(0x0D/(float)255, 0x1B/(float)255, 0x24/(float)255);
		public static readonly Color myBrightPetrol		= new Color(0x28/(float)255, 0x52/(float)255, 0x64/(float)255);
		public static readonly Color myLightBlue		= new Color(0xCF/(float)255, 0xDD/(float)255, 0xE1/(float)255);

		public enum UpgradeOption {One, Five, Twentyfive, Max};
		/// <summary>
		/// Constant indices 0 to 8, one distinct slot per name.
		/// </summary>
		public struct U {
			#region indexmap
			public const int Prod			= 0;
			public const int Speed			= 1;
			public const int Cost			= 2;
			public const int TapCrit		= 3;
			public const int Mighty			= 4;
			public const int Rapid			= 5;
			public const int TapCritProd	= 6;
			public const int MightyDmg		= 7;
			public const int RapidDmg		= 8;
			#endregion
		}

		public static readonly List<int> upgradePointList = new List<int>(){10, 25, 50};

		public enum Offer {TwiceAM, Rate, Matter, DarkMatter, Confirm, GPG, Unset, Speed, Prod, Tap, Sell, SellConf, LoadConf, Delete, Instant};

		/// <summary>
		/// After one call the list ascends 10, 25, 50, 100, 150, 200, 300, ... 99900, 1003 entries;
		/// 150 is added right after 100 so the order holds. Each further call appends the same
		/// values again.
		/// </summary>
		public static void addToList() {
			for (int i = 1; i < 1000; i++) {
				upgradePointList.Add(100*i);
				if (i == 1)
					upgradePointList.Add(150);
			}
		}

		/// <summary>
		/// Returns whatever ScriptLocalization.Get returns for the key, unchanged.
		/// </summary>
		public static string GetString(string key) {
			string val = I2.Loc.ScriptLocalization.Get(key);
			return val;
		}
	}
}
