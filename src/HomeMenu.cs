/*
 * Drives the settings screen. On Awake it fills any missing PlayerPrefs flag with a default: push,
 * cloud save, effects and floating numbers start on, and power save starts off. It then mirrors
 * each flag into a button tint, and for effects, numbers and power save also into static fields or
 * the frame rate. Each toggle handler reads the stored int, flips it between 1 and 0, tints its
 * button white for on or the disabled color for off, and saves. Other handlers forward to the
 * menu, music, offer panel and toast singletons, so their s fields must be set first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class HomeMenu : MonoBehaviour {
	//First Menu
	public Button notificationBt;
	public Button cloudsaveBt;
	public Button effectsBt;
	public Button floattxtBt;
	public Button powersaveBt;
	public Text notationExample;
	public Text versionTxt;

	/// <summary>
	/// Shared with other classes: IngameMenu.Start reads effectsOn and stops the background
	/// particles when it is false. Both fields start true and are overwritten from PlayerPrefs in
	/// Awake.
	/// </summary>
	public static bool effectsOn = true;
	public static bool numbersOn = true;


	public void Awake() {
		versionTxt.text = "Ver. " + Application.version;

		//Notifications
		if (!PlayerPrefs.HasKey("push")) {
			PlayerPrefs.SetInt("push", 1);
			PlayerPrefs.Save();
		}
		if (PlayerPrefs.GetInt("push") == 1){
			notificationBt.image.color = Color.white;
		} else {
			notificationBt.image.color = Constants.C.myDisabledButton;
		}

		//Cloud Save
		if (!PlayerPrefs.HasKey("cloudsave")) {
			PlayerPrefs.SetInt("cloudsave", 1);
			PlayerPrefs.Save();
		}
		if (PlayerPrefs.GetInt("cloudsave") == 1){
			cloudsaveBt.image.color = Color.white;
		} else {
			cloudsaveBt.image.color = Constants.C.myDisabledButton;
		}

		//Effects
		if (!PlayerPrefs.HasKey("effects")) {
			PlayerPrefs.SetInt("effects", 1);
			PlayerPrefs.Save();
		}
		if (PlayerPrefs.GetInt("effects") == 1){
			effectsOn = true;
			effectsBt.image.color = Color.white;
		} else {
			effectsOn = false;
			effectsBt.image.color = Constants.C.myDisabledButton;
		}

		//Numbers
		if (!PlayerPrefs.HasKey("floattxts")) {
			PlayerPrefs.SetInt("floattxts", 1);
			PlayerPrefs.Save();
		}
		if (PlayerPrefs.GetInt("floattxts") == 1){
			numbersOn = true;
			floattxtBt.image.color = Color.white;
		} else {
			numbersOn = false;
			floattxtBt.image.color = Constants.C.myDisabledButton;
		}

		//Power Saver
		if (!PlayerPrefs.HasKey("powersave")) {
			// Power save is the only flag that defaults to 0. A stored 0 means 60 fps and a
			// disabled-tinted button, and 1 means a 30 fps cap.
			PlayerPrefs.SetInt("powersave", 0);
			PlayerPrefs.Save();
		}
		if (PlayerPrefs.GetInt("powersave") == 0){
			Application.targetFrameRate = 60;
			powersaveBt.image.color = Constants.C.myDisabledButton;
		} else {
			Application.targetFrameRate = 30;
			powersaveBt.image.color = Color.white;
		}
	}
	
	/// <summary>
	/// Builds a default Play Games client configuration, initializes the platform with it and
	/// activates it as the social platform. Nothing in this class calls it.
	/// </summary>
	public static void connectGPG() {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder() .Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
	}

	/// <summary>
	/// Switches to the achievements menu, then has each achievement in Controller.achievs recompute
	/// its progress.
	/// </summary>
	public void ShowAchievementsBt() {
		MenuControl.s.ChangeMenu(Constants.C.MenuStates.Achievements);
		foreach (Achievement a in Controller.achievs) {
			a.updateProgress();
		}
	}

	public void QuitBt() {
		// Writes the local save first, because the application exits right after.
		SaveLoad.LocalSave();
		Application.Quit();
	}

	public void WipeSaveBt() {
		OfferPanel.s.openPanel(Constants.C.Offer.Delete);
	}

	//Audio
	public void VibrationBt() {
		Music.s.toggleVibration();
	}

	public void MusicVolumeSlider() {
		Music.s.changeMusicVolume();
	}

	public void SoundVolumeSlider() {
		Music.s.changeSoundVolume();
	}

	public void MusicBt() {
		Music.s.toggleMusic();
	}

	public void SoundBt() {
		Music.s.toggleSound();
	}

	public void NotificationBt() {
		if (PlayerPrefs.GetInt("push") == 1){
			PlayerPrefs.SetInt("push", 0);
			notificationBt.image.color = Constants.C.myDisabledButton;
		} else {
			PlayerPrefs.SetInt("push", 1);
			notificationBt.image.color = Color.white;
		}
		PlayerPrefs.Save();
	}

	//Cloud
	public void CloudSaveBt() {
		if (PlayerPrefs.GetInt("cloudsave") == 1){
			PlayerPrefs.SetInt("cloudsave", 0);
			cloudsaveBt.image.color = Constants.C.myDisabledButton;
		} else {
			PlayerPrefs.SetInt("cloudsave", 1);
			cloudsaveBt.image.color = Color.white;
		}
		PlayerPrefs.Save();
	}
	
	public void CloudLoadBt() {
		OfferPanel.s.openPanel(Constants.C.Offer.LoadConf);
	}

	//Effects
	public void EffectsBt() {
		if (PlayerPrefs.GetInt("effects") == 1){
			PlayerPrefs.SetInt("effects", 0);
			effectsOn = false;
			effectsBt.image.color = Constants.C.myDisabledButton;
			// Particles are stopped or started through IngameMenu.s, so this handler needs that
			// instance to exist.
			IngameMenu.s.backgroundParticles.Stop();
		} else {
			PlayerPrefs.SetInt("effects", 1);
			effectsOn = true;
			effectsBt.image.color = Color.white;
			IngameMenu.s.backgroundParticles.Play();
		}
		PlayerPrefs.Save();
	}

	public void NumbersBt() {
		if (PlayerPrefs.GetInt("floattxts") == 1){
			PlayerPrefs.SetInt("floattxts", 0);
			numbersOn = false;
			floattxtBt.image.color = Constants.C.myDisabledButton;
		} else {
			PlayerPrefs.SetInt("floattxts", 1);
			numbersOn = true;
			floattxtBt.image.color = Color.white;
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Flips the frame-rate cap between 60 and 30. Then, in either direction, numbers and effects
	/// that are still on are switched off through their own handlers, which update their statics,
	/// tints and particles. Neither is switched back on by this handler.
	/// </summary>
	public void PowerSavingBt() {
		if (PlayerPrefs.GetInt("powersave") == 1){
			PlayerPrefs.SetInt("powersave", 0);
			Application.targetFrameRate = 60;
			powersaveBt.image.color = Constants.C.myDisabledButton;
		} else {
			PlayerPrefs.SetInt("powersave", 1);
			Application.targetFrameRate = 30;
			powersaveBt.image.color = Color.white;
		}
		if (PlayerPrefs.GetInt("floattxts") == 1) {NumbersBt();}
		if (PlayerPrefs.GetInt("effects") == 1) {EffectsBt();}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Flips Converter.scienceNotation, shows a sample string for the new mode and stores it under
	/// Notation as 1 or 0. Afterwards the prestige artifact info and each artifact's price are told
	/// to refresh.
	/// </summary>
	public void SwapNotationBt() {
		Converter.scienceNotation = !Converter.scienceNotation;
		if (Converter.scienceNotation) {
			notationExample.text = "1.23e456";
			PlayerPrefs.SetInt("Notation", 1);
		} else {
			notationExample.text = "1.23ab";
			PlayerPrefs.SetInt("Notation", 0);
		}
		PlayerPrefs.Save();
		PrestigeMenu.s.UpdateArtifactInfo();
		foreach(Artifact a in Controller.artifacts) {
			a.updatePrice();
		}
	}

	public void BetaTestingBt() {
		Application.OpenURL("http://forum.example");
	}

	public void PowerSaveInfoBt() {
		Toast.s.CreateToast("Caps to 30fps and deactivates particles and splashing numbers, if they aren't already.", 5);
	}
}
