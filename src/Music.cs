using UnityEngine;
using UnityEngine.UI;

//Play music, sounds and vibration
public class Music : MonoBehaviour {
    public static Music s;
    public Button musicBt;
    public Button soundBt;
    public Button vibrationBt;
    public AudioSource music;
    public AudioSource dmGain;
    public AudioSource buttonclick;
    public AudioSource explosion;
    public AudioSource success;
    public Slider musicBtSlider;
    public Slider soundBtSlider;
    public float musicVolume = 0.5f;
    public float soundVolume = 0.5f;
    public bool vibrationOn = true;

    private void Awake() {
        s = this;

        //Set PlayerPrefs, set Ui on or off
        if(!PlayerPrefs.HasKey("music")){
            PlayerPrefs.SetFloat("music", 0.5f);
            PlayerPrefs.Save();
        }

        if(!PlayerPrefs.HasKey("sound")){
            PlayerPrefs.SetFloat("sound", 0.5f);
            PlayerPrefs.Save();
        }

        if(PlayerPrefs.GetFloat("music") > 0){
            musicVolume = PlayerPrefs.GetFloat("music");
            toggleBt(musicBt, true);
        } else {
            musicVolume = 0;
            toggleBt(musicBt, false);
        }

        music.volume = musicVolume;
        music.Play();
        musicBtSlider.value = musicVolume;

        if(PlayerPrefs.GetFloat("sound") > 0){
            soundVolume = PlayerPrefs.GetFloat("sound");
			toggleBt(soundBt, true);
        } else {
            soundVolume = 0;
            toggleBt(soundBt, false);
            // This repeats the colour already set by toggleBt.
            soundBt.image.color = Constants.C.myDisabledButton;
        }

        soundBtSlider.value = soundVolume;
        
        if(PlayerPrefs.GetInt("vibration") == 1){
            vibrationOn = true;
        } else  {
            vibrationOn = false;
        }
        toggleBt(vibrationBt, vibrationOn);
    }

    //Turns buttons of/off in settings menu
    public void toggleBt(Button b, bool on){
        if(on){
            b.image.color = Color.white;
        } else {
            b.image.color = Constants.C.myDisabledButton;
        }
    }

    //Toogle vibration = just save it, because vibration sound is using in in-game menu on change
    public void toggleVibration(){
        vibrationOn = !vibrationOn;
        toggleBt(vibrationBt, vibrationOn);

        if(vibrationOn){
            PlayerPrefs.SetInt("vibration", 1);
        } else {
            PlayerPrefs.SetInt("vibration", 0);
        }
        PlayerPrefs.Save();
    }

    //Toggles music on/off and updates the slider
    public void toggleMusic(){
        // Turning music back on always sets the volume to 0.5, whatever the slider showed before
        // it was muted.
        if(musicVolume == 0){
            toggleBt(musicBt, true);
            musicVolume = 0.5f;
        } else {
            toggleBt(musicBt, false);
            musicVolume = 0;
        }
        // This uses the first AudioSource on this object, which is assumed to be the music source.
        GetComponents<AudioSource>()[0].volume = musicVolume;
        musicBtSlider.value = musicVolume;

        PlayerPrefs.SetFloat("music", musicVolume);
        PlayerPrefs.Save();
    }

    //Toggles sound on/off and updates the slider
    public void toggleSound(){
        // Sound is only stored here. It takes effect the next time one of the Play methods is
        // called.
        if(soundVolume == 0){
            soundVolume = 0.5f;
            toggleBt(soundBt, true);
        } else  {
            soundVolume = 0;
            toggleBt(soundBt, false);
        }
        soundBtSlider.value = soundVolume;

        PlayerPrefs.SetFloat("sound", soundVolume);
        PlayerPrefs.Save();
    }

    //Called on music volume change, same code as toggleMusic, but normal volume instead of 0/0.5f
    public void changeMusicVolume(){
        float vol = musicBtSlider.value;
        musicVolume = vol;
        GetComponents<AudioSource>()[0].volume = vol;
        if(vol == 0){
            toggleBt(musicBt, false);
        } else  {
            toggleBt(musicBt, true);
        }

        PlayerPrefs.SetFloat("music", vol);
        PlayerPrefs.Save();
    }

    //Same code as toogleSound, but normal volume instead of 0/0.5f
    public void changeSoundVolume(){
        float vol = soundBtSlider.value;
        soundVolume = vol;
        if(vol == 0){
            toggleBt(soundBt, false);
        } else  {
            toggleBt(soundBt, true);
        }

        PlayerPrefs.SetFloat("sound", vol);
        PlayerPrefs.Save();
    }

    //Music play methods
    //Save if the volume is greater than 0 (so can be hearable), set and play
    public void PlayDarkMatter(){
        if(soundVolume > 0){
            dmGain.volume = soundVolume;
            dmGain.Play();
        }
    }

    public void PlayButtonClick(){
        if(soundVolume > 0){
            buttonclick.volume = soundVolume;
            buttonclick.Play();
        }
    }

    public void PlayExplosion(){
        if(soundVolume > 0){
            // The explosion pitch is random between 0.9 and 1.5 so repeated explosions do not
            // sound the same.
            explosion.pitch = Random.Range(0.9f, 1.5f);
            explosion.volume = soundVolume;
            explosion.Play();
        }
    }

    public void PlaySuccess(){
        if(soundVolume > 0){
            success.volume = soundVolume;
            success.Play();
        }
    }
}
