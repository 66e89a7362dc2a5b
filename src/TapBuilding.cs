using System;
using UnityEngine;
using UnityEngine.UI;

//Example, how to code a building. Everthing is one class
public class TapBuilding : MonoBehaviour {
    //Reference to transform of TapBuilding Panel
    public Transform TF;
    //Singleton
    public static TapBuilding s;
    //Total Tap bought
    public static int owned = 1;
    //Base cost of building
    public static double origTapCost = 10;
    //Upgrades count for lvl. upgrade goal system
    public static int tapUpgrades;
    public Text buyInfoLb;
    public Text buyCostLb;
    public Text nameTxt;
    public Text costTxt;
    public Text prodTxt;
    public Text multTxt;
    
    private void Awake() {
        s = this;
    }

    // Update your button if the scene is loaded
    private void Start () {
        updateTapBuilding();
    }

    //Return current production value
    public static double getProd(){
        // Every owned Tap after the first adds 2.8% to production, and every tap upgrade doubles
        // it. The paradox buff doubles it again.
        return Math.Pow(Constants.C.TAPPRODINCFAC, owned - 1) * (1 + (Controller.upgrades[Constants.C.U.Prod].effect + Controller.artifacts[Constants.C.A.Tap].effect) / 100) * Math.Pow(2, tapUpgrades) * AbilityMenu.getTapBoost() * Player.GetAllProdBoni() * (Controller.s.paradoxBuff > 0 ? 2 : 1);
    }

    //Get the cost for one player. The int theoOwned have a value e.g. 1, when the cost for the second Tap should be calculated
    //In [], the shown calculation is in comments, in (), it is adapted for longer buildings
    //Formula: 1 Tap [ 10 * (0.3 * (2) + 0.7)* 1.045^(1^(1-1))]
    //	2 Tap [10 * (0.3 * (3) + 0.7) * 1.045^(2 + (2-1))]
    private static double getCost(int theoOwned){
        // Example: with owned = 1 and no discounts, getCost(0) = 10 * 1.0 * 1 = 10 and getCost(1)
        // = 10 * 1.3 * 1.045 ≈ 13.59. The artifact and upgrade effects divide the cost.
        double cost = origTapCost *
            (Constants.C.TAPCOSTLININCFAC * (owned + theoOwned) + 1 - Constants.C.TAPCOSTLININCFAC) *
            Math.Pow(Constants.C.TAPCOSTINCFAC, (owned + theoOwned) - 1) *
            (1 / (1 + Controller.artifacts[Constants.C.A.Cost].effect / 100)) *
            (1 / (1 + Controller.upgrades[Constants.C.U.Cost].effect / 100));

        return cost;
    }

    //Manually buy tap
    public void UpgradeTapBt(){
        //You cannot in your imagination "press" the button if its not interactable (duh)
        //Only execute on active and interactable button
        if (TF.GetComponentInChildren<Button>().interactable){
            if (IngameMenu.buyOption == Constants.C.BuyOption.One){
                buyTap(1);
            } else if (IngameMenu.buyOption == Constants.C.BuyOption.Ten){
                buyTap(10);
            } else if (IngameMenu.buyOption == Constants.C.BuyOption.Hundred){
                buyTap(100);
            } else {
                // The Max option asks for Int32.MaxValue, and the loop in buyTap stops once matter
                // runs out.
                buyTap(Int32.MaxValue);
            }

            updateTapBuilding();
        }
    }

    //Buy a Tap x amount of times. No while(true)! Int32.MaxValue will be used for the MaxValue
    private static void buyTap(int amount){
        //Represents the upgrade points needed in that section to buy this amount of Taps
        int ups = 0;
        // The cost is worked out again on every pass because owned changes after each purchase.
        while(amount > 0){
            amount--;
            //getCost(0) represents the first, non-bought Tap in this row
            double cost = getCost(0);
            if (Player.matter >= cost){
                Player.matter -= cost;
                ups = increaseOwned(ups);
                //Maybe a double instance effect proc? Well think so!
                if(UnityEngine.Random.Range(0, 100) < Controller.artifacts[Constants.C.A.Dual].effect){
                    ups = increaseOwned(ups);
                }
            } else {
                break;
            }
        }

        //Update total upgrade points for the section and the progress bar. Only when necissary
        if(ups > 0){
            IngameMenu.s.changeUpgradePoints(ups);
        }
    }

    //Owned++ und updates upgrade points, if possible
    private static int increaseOwned(int ups){
        owned++;
        if(Controller.checkUpgradePoint(owned)){
          ups++;
        }

        if(Constants.C.upgradePointList.Contains(owned)){
          tapUpgrades++;
        }

        return ups;
    }
    
    //Cost for the current buy option
    public static double calcTapCost(){
        //Normal result is First tap cost
        double result = getCost(0);
        //Show cost for Taps till the given option
        if (IngameMenu.buyOption == Constants.C.BuyOption.Ten){
            for(int i = 1; i < 10; i++){
                result += getCost(i);
            }
        } else if (IngameMenu.buyOption == Constants.C.BuyOption.Hundred){
            for(int i = 1; i < 100; i++){
                result += getCost(i);
            }
        } else if (IngameMenu.buyOption == Constants.C.BuyOption.Max){
            //For the max cost, dont wanna buy 2147483647247 times (MaxValue), then you would encounter a overflow
            //So, i only calculated up to the players matter. I know, its not optimized at all (calculating price multiple times), but i dont see how another option should look like
            double matter = Player.matter - getCost(0);
            int i = 1;
            while(matter >= getCost(i)){
                matter -= getCost(i);
                result += getCost(i);
                i++;
            }
            //MAX only. If its just one (auto uninteractable) or 10/100, there is no need to update. Updates are bad.
            s.buyInfoLb.text = Constants.C.GetString("Buy") + " " + i;
            s.buyCostLb.text = Converter.Convert(result);
        }

        return result;
    }

    //Update buy info label, if necessary (MAX), owned count, next cost, production value
    public static void updateTapBuilding(){
        s.nameTxt.text = Player.name + ": " + owned;
		s.costTxt.GetComponentInChildren<Text>().text = Converter.Convert(calcTapCost());
        s.prodTxt.GetComponent<Text>().text = Constants.C.GetString("ColliderProd") + ": " + Converter.Convert(getProd());
        s.multTxt.GetComponent<Text>().text = Constants.C.GetString("Mult") + ": " + (AbilityMenu.multitapping + 1);

        //Make nice orange, if new upgrade point is coming with next buy, thats why i use owned + 1
        if(Constants.C.upgradePointList.Contains(owned + 1)){
            // Checking owned + 1 highlights the cost when the very next Tap reaches an upgrade
            // point.
            s.TF.transform.Find("Cost").Find("Foreground").GetComponent<Image>().color = Constants.C.myOrange;
        } else {
            s.TF.transform.Find("Cost").Find("Foreground").GetComponent<Image>().color = Color.white;
        }

        //Get nicely shown level-progressbar, a part is in the ingameMenu script
        s.TF.Find("LvlSlider").transform.Find("Foreground").GetComponent<RectTransform>().sizeDelta = new Vector2((float)(owned - Controller.findExistingGoal(owned)) / (Controller.findNextGoal(owned) - Controller.findExistingGoal(owned)) * Constants.C.LVLSLIDERW, Constants.C.LVLSLIDERH);
		s.TF.Find("LvlSlider").GetComponentInChildren<Text>().text = "Upgrade\n" + owned + "/" + Controller.findNextGoal(owned);
    }

    public void showInfoBt(){
        InfoPanel.s.Show(-1);
    }
}
