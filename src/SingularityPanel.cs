using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Panel, which opens over Prestige Menu, where you can view your knowledge and reset for it
//Knowledge increases your bonus for every artifact on cost
public class SingularityPanel : MonoBehaviour {
    public static SingularityPanel s;
    public Text level;
    public Text prodInfo;
    public Text exp;
    public Text knowledge;
    //Labels in priestige menu near big button
    public Text prestigeMenuLvl;
    //Progress bar foreground element
    public GameObject foreground;
    public Button ascendBt;
    public Button closeBt;
    public ScrollRect divinePowerList;

    private void Awake() {
        s = this;
    }

    // Use this for initialization
    private void Start () {
        level.text = "SINGULARITY LVL: " + Player.singularityLvl;
        exp.text = Player.singularityExp + "/" + NeededExp() + " " + Constants.C.GetString("DivineKnowledge");
        prodInfo.text = 50 * Player.singularityLvl + "% production bonus";
        //Update panels in prestige menu. Did not worked in awake or onEnable, so i used Start()...
        prestigeMenuLvl.text = Constants.C.GetString("Singularity") + " Lvl. " + Player.singularityLvl;
        // The bar is 800 units wide at full experience. For example, level 1 needs 200, so 50
        // experience gives a width of 200.
        float width = (float)(Player.singularityExp * 800 / NeededExp());
        foreground.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 50);
    }

    //Determinants how much exp you need to level up
    private double NeededExp(){
        return 100 * (Player.singularityLvl + 1);
    }

    //Give all your divine knowledge as exp, step by step
    private IEnumerator giveExp(double xp){
        while(xp > 0){
            Player.singularityExp += (int)(NeededExp() / 100);
            // xp counts down by the step size, not by 1, so a higher level uses up the knowledge
            // faster. For example, at level 4 each step is 5.
            xp -= NeededExp() / 100;
            exp.text = Player.singularityExp + "/" + NeededExp() + " " + Constants.C.GetString("DivineKnowledge");
            float width = (float)(Player.singularityExp * 800 / NeededExp()); 
            foreground.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 50);
            yield return new WaitForSeconds(0.025f);
            if(Player.singularityExp == NeededExp()){
                Player.singularityExp = 0;
                Player.singularityLvl++;
                level.text = "SINGULARITY LVL: " + Player.singularityLvl;
				prodInfo.text = 50 * Player.singularityLvl + "% " + Constants.C.GetString("SingularityBonus");
                Music.s.PlayDarkMatter();
                
                if(Music.s.vibrationOn){
                    Handheld.Vibrate();
                }
            }
        }
        // The close button is turned back on only after all the experience has been handed out.
        closeBt.interactable = true;
        SaveLoad.LocalSave();
    }

    //For knowledge, get sum of level of all artifacts
    private double getArtifactSum(){
        int sum = 0;
        foreach (Artifact artifact in Controller.artifacts){
            sum += artifact.level;
        }
        return sum;
    }

    //Do Singularity. Give exp, recieve bonus, reset game
    public void AscendBt(){
        // The sum has to be taken before lockBack, since lockBack may change the artifact levels.
        int sum = 0;
        foreach(Artifact artifact in Controller.artifacts){
            sum += artifact.level;
            artifact.lockBack();
        }

        divinePowerList.verticalNormalizedPosition = 0;

        //Player cannot close this menu, otherwise it may close while progress bar is not done
		closeBt.interactable = false;
        // The coroutine runs alongside the reset below. The experience is already captured in sum,
        // so resetting the game does not change it.
        StartCoroutine(giveExp(sum));
        PrestigeMenu.ownedArtifacts = 0;

        //Reset game
        PrestigeMenu.s.resetGame();

        Player.antimatter = 0;
        Player.antimatterAlltime = 0;
        PrestigeMenu.s.UpdateAntimatterBonus();
        PrestigeMenu.s.UpdateArtifactInfo();

        IdleReward.away = 0;
        knowledge.text = Constants.C.GetString("AscendInfo").Replace("$", "0");

        // Both buttons are turned off so the same artifacts cannot be cashed in twice.
        ascendBt.interactable = false;
        PrestigeMenu.s.decideBt.GetComponent<Button>().interactable = false;

		if(Music.s.vibrationOn){
			Handheld.Vibrate();
		}

		Music.s.PlayDarkMatter();
    }
    
    //Just show animation, calculate div knowledge and turn on ascend button
    public void DecideBt(){
        GetComponent<Animator>().SetTrigger("show");

        knowledge.text = Constants.C.GetString("AscendInfo").Replace("$", getArtifactSum() + "");

        ascendBt.interactable = true;
    }

    //Close animation, turn prestigeMenu lvl.text
    public void CloseBt(){
        GetComponent<Animator>().SetTrigger("hide");
        prestigeMenuLvl.text = Constants.C.GetString("Singularity") + " Lvl. " + Player.singularityLvl;
    }
}
