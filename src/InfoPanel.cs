/*
 * Fills and animates one info panel. Show(-1) describes the tap building from TapBuilding's
 * statics, and any other index describes Controller.buildings[i], with production shown per unit,
 * for all owned units and per second. Close plays the hide trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel : MonoBehaviour {
    public static InfoPanel s;
    public Text nameTxt;                    //infoPanel text
    public Text nextUpgrade;
    public Text owned;
    public Text production;
    public Text productionAll;
    public Text time;
    public Text productionTotal;
    public Text description;

    void Awake() {
        s = this;
    }

    public void Show(int i) {                //build and show info panel
        s.GetComponent<Animator>().SetTrigger("show");
        // Index -1 stands for the tap building, which has no cycle time, so the per-unit and
        // all-units fields share one value and the total is given per tap.
        if (i == -1)
        {
            string staticVal = Converter.Convert(TapBuilding.getProd());
            nameTxt.text = Player.name;
            nextUpgrade.text = Constants.C.GetString("NextUpgrade") + " " + Controller.findNextGoal(TapBuilding.owned);
            owned.text = TapBuilding.owned + "";
            production.text = staticVal;
            productionAll.text = staticVal;
            time.text = "-";
            productionTotal.text = staticVal + "/tap";
            description.text = Constants.C.GetString("Description31");
        }
        else
        {
            double singlePowerVal = Controller.buildings[i].getProd();
            nameTxt.text = Controller.buildings[i].name;
            nextUpgrade.text = Constants.C.GetString("NextUpgrade") + " " + Controller.findNextGoal(Controller.buildings[i].owned);
            owned.text = Controller.buildings[i].owned + "";
            production.text = Converter.Convert(singlePowerVal);
            productionAll.text = Converter.Convert(singlePowerVal * Controller.buildings[i].owned);
            time.text = Converter.Convert(Controller.buildings[i].cd) + "s";
            // Per-unit production times owned, divided by cycle time cd; e.g. 5 per unit, 10 owned
            // and cd 2 give 25/s.
            productionTotal.text = Converter.Convert(singlePowerVal * Controller.buildings[i].owned / Controller.buildings[i].cd) + "/s";
            // Description keys follow building indexes, while the tap building uses
            // "Description31".
            description.text = Constants.C.GetString("Description" + i);
        }
    }

    public void Close() {                   //close infoPanel
        s.GetComponent<Animator>().SetTrigger("hide");
    }
}
