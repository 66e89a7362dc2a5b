using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//Scene with loading bar and some parallel jobs, does not look slow after all
public class Splash : MonoBehaviour {
    private AsyncOperation result;
    //Progress, which will be shown on label (does not look slow after all)
    private double progressShow;
    public RectTransform foreground;
    public Text progressTxt;
    public Text versionTxt;

    private void Awake() {
        versionTxt.text = "Ver. " + Application.version;
        StartCoroutine("Countdown");
    }

    private IEnumerator Countdown() {
        double progress = 0;
        
        double delta = 0;

        // The loop runs 25 times at 0.1 s each, about 2.5 s in total. The scene load starts at i
        // == 2, and i == 24 finishes the splash.
        for (int i = 0; i < 25; i++) {
            //Set coroutine scene load
            if(i == 2){
                result = SceneManager.LoadSceneAsync("IdleUniverse", LoadSceneMode.Additive);
                //Setting ScenActivation false prevent scene from switching between loaded to active before progress bar finished
                result.allowSceneActivation = false;
            } else if (i > 2 && result != null && result.progress != 0){
                /*Looks slow if showProgress(=progression) updated immediate.
                It looks at progress (double), difference in delta as value for updating*/
                progress = Math.Round(result.progress * 70d);
                delta = progress - progressShow;
                if(delta > 1) {
                    // The shown value moves a tenth of the gap plus 1 on each tick. For example, a
                    // gap of 30 moves it by 4.
                    progressShow += 0.1 * delta + 1;
                } else {
                    progressShow = progress;
                }
                /*Used to have a smoother growth of progress. Had the problem, that loading bar sometimes
                got wide and the scene still loaded*/
                foreground.sizeDelta = new Vector2((float)Math.Min(100 , progressShow + i * 1.5f + 1) * 5, foreground.rect.height);
            }

            //Normalday the progresstTxt is update every 0.1f, so that each second 10 years count up to that point
            double inMillionYears = progressShow / 100 * 13.799f;
            progressTxt.text = Math.Round(inMillionYears * 100) / 100 + " / 13.799\n" + Constants.C.GetString("SplashString");
            
            yield return new WaitForSeconds(0.1f);

            //This code runs 25 * 0.1f = After 2.5rl. seconds. Then, if foreground bar its 100%, scene will switch.
            if (i == 24){
                foreground.sizeDelta = new Vector2(500, foreground.rect.height);
                progressTxt.text = "13.799 / 13.799\n" + Constants.C.GetString("SplashString");
                
                result.allowSceneActivation = true;
                
                // Waiting on the AsyncOperation lets the scene finish activating before
                // GameManager is looked up in it.
                yield return result;

                //You could say, that GameManager object is created before, so that the authorization works
                GameObject.Find("GameManager").GetComponent<Controller>().MyAuthenticate();

                Scene nextScene = SceneManager.GetSceneByName("IdleUniverse");

                while (!nextScene.isLoaded) {
                    yield return new WaitForSeconds(0.1f);
                }

                SceneManager.SetActiveScene(nextScene);

                // The splash scene is unloaded only after the loaded scene has been made active.
                SceneManager.UnloadSceneAsync("Splash");
                break;
            }
        }
    }
}
