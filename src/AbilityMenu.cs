/*
 * Sells dark-matter purchases: three timed abilities that each double one stat, plus permanent
 * autotap and multitap levels whose price climbs with each level bought. Each ability has a static
 * tick counter that a purchase raises and FixedUpdate lowers once per step. The get...Boost
 * methods read those counters. When a counter reaches zero, that step refreshes the affected
 * buildings once and parks the counter at -1. Every purchase handler spends Player.darkmatter and
 * then calls UpdateButtons, which recomputes button states and, through UpdateOnMenuChange, the
 * currency and time labels.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class AbilityMenu : MonoBehaviour {
	public GameObject harderCollision;					//Buy buttons for abilities
    public GameObject autoTap;
	public GameObject multiTap;
	public GameObject fasterCollision;
	public GameObject betterTap;
    public GameObject matter;

    public Text harderColTime;                          //Time remaining text for abilities
    public Text fasterColTime;
    public Text betterTapTime;

    public Text darkmatterLb;                           //Player currency

    public Text autotapLb;
    public Text multitapLb;
    public static AbilityMenu s = null;

    /// <summary>
    /// Counters are in fixed-update ticks: a positive value means active, 0 means the expiry is due
    /// on the next FixedUpdate, and -1 means idle with the expiry already handled.
    /// </summary>
    public static int doubleProdTimer;                          //Time remaining value for abilities
    public static int doubleSpeedTimer;
    public static int doubleTapTimer;
    private const int ABILITYCOST = 10;
    /// <summary>
    /// Base price: level n costs (n + 1) * 200, so the first autotap or multitap costs 200, the
    /// second 400, and so on.
    /// </summary>
    private const int AUTOTAPCOST = 200;
    /// <summary>
    /// 30,000 ticks, which getTime (50 ticks per second) shows as "10m 0s". Purchases add to the
    /// counter, so buying again while active extends the run, and buying from the idle -1 state
    /// gives 29,999 ticks.
    /// </summary>
    private const int ABILITYDURATION = 30 * 1000;
    public static int autotapping = 0;                  //nr of autotaps
    public static int multitapping = 0;                 //nr of multitaps

    void Awake()
    {
        s = this;
    }

    void Start()                                        //setup initial values
    {
        // Shows the price of the next level, (owned + 1) * AUTOTAPCOST.
        autoTap.GetComponentInChildren<LocalizationParamsManager>().SetParameterValue("dm", Converter.Convert((autotapping + 1) * AUTOTAPCOST));
        multiTap.GetComponentInChildren<LocalizationParamsManager>().SetParameterValue("dm", Converter.Convert((multitapping + 1) * AUTOTAPCOST));

        // If the count is already above zero when Start runs, the coroutine is launched here,
        // because IncreaseAutoTap only launches it on the step to 1.
        if (autotapping > 0)
            StartCoroutine(IngameMenu.s.AutoTap());
        autotapLb.text = autotapping + " Taps/s";
        multitapLb.text = "Taps x" + (multitapping + 1);
    }

	void Update () { 
		// Refreshes only while the abilities menu is open, and only on frames where
		// Controller.timer is a multiple of 50.
		if(MenuControl.s.curState == Constants.C.MenuStates.Abilities && Controller.timer % 50 == 0)
        {
                UpdateOnMenuChange();           //update time remaining text every sec
        }
	}

    /// <summary>
    /// Each counter is handled the same way: the == 0 branch runs exactly once per expiry, because
    /// it sets the counter to -1, after which neither branch matches until a purchase makes the
    /// counter positive again.
    /// </summary>
    void FixedUpdate(){ 					    //update time remaining values
		if (doubleSpeedTimer > 0)
        {
			doubleSpeedTimer--;
		}
		else if (doubleSpeedTimer == 0)
        {
            // Speed expiry also calls recalcTime, as fasterCollisionsBtClick does on purchase,
            // while production expiry below only refreshes text.
            foreach (Building building in Controller.buildings)
            {
                building.recalcTime();
                building.updateTxt();
            }
            doubleSpeedTimer = -1;		
		}
		
		if(doubleProdTimer > 0)
        {
			doubleProdTimer--;
		}
		else if (doubleProdTimer == 0)
        {
            foreach (Building building in Controller.buildings)
            {
                building.updateTxt();
            }
            doubleProdTimer = -1;
		}

		if(doubleTapTimer > 0)
        {
			doubleTapTimer--;
		}
		else if (doubleTapTimer == 0)
        {
            TapBuilding.updateTapBuilding();
            doubleTapTimer = -1;
		}
	}
	
	/// <summary>
	/// Integer division splits ticks into days, hours, minutes and seconds; leading zero units are
	/// skipped, but seconds always show. Example: 186,000 ticks is 3,720 s, which gives "1h 2m 0s".
	/// The idle counter -1 gives -1 / 50 = 0 in C# integer division, so it shows "0s".
	/// </summary>
	string getTime(int ticks){                  //return time remaining from ticks expression
		int seconds = ticks / 50;
		int days = seconds / (60 * 60 * 24);
		int hours = (seconds - (60 * 60 * 24) * days) / (60 * 60);
		int minutes = (seconds - (60 * 60 * 24) * days - (60 * 60) * hours) / (60 );
		int secondsLeft = seconds - (60 * 60 * 24) * days - (60 * 60) * hours - minutes * (60 );
		string timeString = "";
		if(days > 0) timeString += days + "d ";
		if(hours > 0) timeString += hours + "h ";
		if(minutes > 0) timeString += minutes + "m ";
		timeString += secondsLeft + "s";
		return timeString;
	}

    public void UpdateOnMenuChange()            //update game currency and ability time remaining
    {
        darkmatterLb.GetComponent<Text>().text = Converter.Convert(Player.darkmatter);
        // Autotap and multitap buttons are enabled here by their level-dependent price, while
        // UpdateButtons handles the flat-cost items.
        autoTap.GetComponent<Button>().interactable = Player.darkmatter >= (autotapping + 1) * AUTOTAPCOST;
        multiTap.GetComponent<Button>().interactable = Player.darkmatter >= (multitapping + 1) * AUTOTAPCOST;
        matter.GetComponentInChildren<LocalizationParamsManager>().SetParameterValue("MATTER", Converter.Convert(Controller.s.GetMatterOffer()));
        harderColTime.text =  getTime(doubleProdTimer);
        fasterColTime.text = getTime(doubleSpeedTimer);
        betterTapTime.text = getTime(doubleTapTimer);
    }

    public void UpdateButtons()                 //update game currency and button interactivity
    {
        // Each of the four flat-price items needs ABILITYCOST (10) dark matter.
        matter.GetComponent<Button>().interactable = Player.darkmatter >= ABILITYCOST;
        harderCollision.GetComponent<Button>().interactable = Player.darkmatter >= ABILITYCOST;
        fasterCollision.GetComponent<Button>().interactable = Player.darkmatter >= ABILITYCOST;
        betterTap.GetComponent<Button>().interactable = Player.darkmatter >= ABILITYCOST;
        UpdateOnMenuChange();
    }

   	public void autoTapBt(){                    //add one new autotap per second and SFX 
        // The price is checked and charged before the level rises, so buying at level n costs (n +
        // 1) * 200.
        if (Player.darkmatter >= (autotapping + 1) * AUTOTAPCOST)
        {
            Player.darkmatter -= (autotapping + 1) * AUTOTAPCOST;
            IncreaseAutoTap();
        }
	}

    public void IncreaseAutoTap()               //update values of auto tap
    {
        autotapping++;
        autoTap.GetComponentInChildren<LocalizationParamsManager>().SetParameterValue("dm", Converter.Convert((autotapping + 1) * AUTOTAPCOST));
        // Only the step from 0 to 1 starts the coroutine; higher levels just raise autotapping.
        if (autotapping == 1)
            StartCoroutine(IngameMenu.s.AutoTap());
        autotapLb.text = autotapping + " Taps/s";
        UpdateButtons(); 
    }

    public void multiTapBt(){                    //add one new multitap per tap by player
        if (Player.darkmatter >= (multitapping + 1) * AUTOTAPCOST)
        {
            Player.darkmatter -= (multitapping + 1) * AUTOTAPCOST;
            // Level n shows as "Taps x(n + 1)", so the first purchase turns "Taps x1" into "Taps
            // x2".
            multitapping++;
            multiTap.GetComponentInChildren<LocalizationParamsManager>().SetParameterValue("dm", Converter.Convert((multitapping + 1) * AUTOTAPCOST));
            multitapLb.text = "Taps x" + (multitapping + 1);
            TapBuilding.updateTapBuilding();
            UpdateButtons();
        }
    }


    public void matterBt()                      //ability activated
    {
        if (Player.darkmatter >= ABILITYCOST)
        {
            Player.darkmatter -= ABILITYCOST;
            // Credits whatever GetMatterOffer returns at the moment of purchase, the same figure
            // UpdateOnMenuChange puts on the button.
            Player.ChangeMatter(Controller.s.GetMatterOffer());
            UpdateButtons();
        }
    }

	public void hardCollisionsBtClick(){        //ability activated
        if (Player.darkmatter >= ABILITYCOST)
        {
			Player.darkmatter -= ABILITYCOST;
			// Unlike fasterCollisionsBtClick, this purchase does not call recalcTime; it only
			// refreshes text.
			doubleProdTimer += ABILITYDURATION;
            // Refreshes every building's text so it shows the doubled output.
            for (int i = 0; i < Constants.C.COLLIDER; i++)
            {
                Controller.buildings[i].updateTxt();
            }
            TapBuilding.updateTapBuilding();
            UpdateButtons();
		}
	}

	public void fasterCollisionsBtClick(){      //ability activated
        if (Player.darkmatter >= ABILITYCOST)
        {
			Player.darkmatter -= ABILITYCOST;
			doubleSpeedTimer += ABILITYDURATION;
            foreach (Building building in Controller.buildings)
            {
                building.recalcTime();
                building.updateTxt();
            }
        }
        // Runs even when the purchase is refused, so the buttons are recomputed either way.
        UpdateButtons();
	}

	public void betterTapsBtClick(){            //ability activated
		if(Player.darkmatter >= ABILITYCOST){
			Player.darkmatter -= ABILITYCOST;
			doubleTapTimer += ABILITYDURATION;
            TapBuilding.updateTapBuilding();
            UpdateButtons();
		}
	}

	/// <summary>
	/// Each boost is all-or-nothing: 2 while its counter is positive, otherwise 1 for both 0 and
	/// the idle -1. Repeat purchases lengthen a boost but never raise it above 2.
	/// </summary>
	public static double getProdBoost(){        //abilities boost production percentage
        if (doubleProdTimer > 0)
            return 2;
        return 1;
	}

	public static double getSpeedBoost(){       //abilities boost speed percentage
		if(doubleSpeedTimer > 0)
            return 2;
		return 1;
	}

	public static double getTapBoost(){         //abilities boost tap percentage
		if(doubleTapTimer > 0)
            return 2;
		return 1;
	}
}
