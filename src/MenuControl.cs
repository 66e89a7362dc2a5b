/*
 * Switches between full-screen menus. ChangeMenu first parks every menu and the bottom bar far
 * off-screen along world x and closes the name and offer panels if they are open. It then fades
 * out the menu being left through its CanvasGroup alpha, moves the chosen menu to its local
 * origin, fades it in and records curState. Each button handler calls ChangeMenu, then clearBtns,
 * and then swaps the pressed button's icon for its highlighted sprite. s is set in Awake so other
 * scripts can reach this instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using I2.Loc;

public class MenuControl : MonoBehaviour
{
    public static MenuControl s;
    /// <summary>
    /// Local y used for the bottom bar in the menus that show it. The other menus leave it parked
    /// off-screen.
    /// </summary>
    private const float BOTTOMBARY = -960;
    public GameObject ingameMenu, homeMenu, prestigeMenu, shopMenu, abilityMenu;
    public GameObject updateMenu;
    public GameObject achievementsMenu, guildMenu;
    public GameObject buildingsPanel, upgradesPanel;
    public GameObject bottomPanel, namePanel;
    public GameObject offerPanel;
    //Buttons
    public Button buildingsBt, upgradesBt, prestigeBt, abilitiesBt, shopBt;
    //Sprites
    public Sprite colliders;
    public Sprite upgrades, prestige, abilities, shop;
    public Sprite collidersClicked;
    public Sprite upgradesClicked, prestigeClicked, abilitiesClicked, shopClicked;
    //Current Menu State
    public Constants.C.MenuStates curState { get; set; }

    void Awake()
    {
        // GetComponent on its own object returns this component.
        s = GetComponent<MenuControl>();
    }
    void Start()
    {

        // Shows the building view, then zeroes the alpha of the other menus listed so they start
        // hidden.
        ChangeMenu(Constants.C.MenuStates.Buildings);
        shopMenu.GetComponent<CanvasGroup>().alpha = 0;
        prestigeMenu.GetComponent<CanvasGroup>().alpha = 0;
        homeMenu.GetComponent<CanvasGroup>().alpha = 0;
        abilityMenu.GetComponent<CanvasGroup>().alpha = 0;
        updateMenu.GetComponent<CanvasGroup>().alpha = 0;
        achievementsMenu.GetComponent<CanvasGroup>().alpha = 0;
    }
    public void ChangeMenu(Constants.C.MenuStates newState)
    {
        // Choosing the menu that is already current does nothing, so repeated taps skip the
        // parking and fades.
        if (curState == newState)
            return;
        // Each menu goes to its own multiple of 2400 on world x at y 2000; for example, the shop
        // lands at 9600. The chosen one is brought back to its local origin below.
        int distance = 2400;
        int onPanelY = 2000;
        ingameMenu.transform.position = new Vector2(distance, onPanelY);
        homeMenu.transform.position = new Vector2(2 * distance, onPanelY);
        prestigeMenu.transform.position = new Vector2(3 * distance, onPanelY);
        shopMenu.transform.position = new Vector2(4 * distance, onPanelY);
        abilityMenu.transform.position = new Vector2(6 * distance, onPanelY);
        updateMenu.transform.position = new Vector2(7 * distance, onPanelY);
        achievementsMenu.transform.position = new Vector2(8 * distance, onPanelY);
        guildMenu.transform.position = new Vector3(9 * distance, onPanelY);
        bottomPanel.transform.position = new Vector3(10 * distance, 0, 0);
        // The Animator bool "active" shows the panel, so it is cleared only when it is set.
        if (namePanel.activeSelf && namePanel.GetComponent<Animator>().GetBool("active"))
        {
            namePanel.GetComponent<Animator>().SetBool("active", false);
        }
        if (offerPanel.activeSelf && offerPanel.GetComponent<Animator>().GetBool("active"))
        {
            offerPanel.GetComponent<Animator>().SetBool("active", false);
            // Dismissing the offer panel through a menu change also re-enables its accept button.
            OfferPanel.s.accept.GetComponent<Button>().interactable = true;
        }
        //hides old state
        switch (curState)
        {
            case (Constants.C.MenuStates.Buildings):
            case (Constants.C.MenuStates.Upgrades):
                // Buildings and Upgrades share ingameMenu. Moving between them keeps it visible
                // with particles running; only leaving for another menu hides it.
                if (newState != Constants.C.MenuStates.Upgrades && newState != Constants.C.MenuStates.Buildings)
                {
                    ingameMenu.GetComponent<CanvasGroup>().alpha = 0;
                    IngameMenu.s.backgroundParticles.gameObject.SetActive(false);
                }
                else
                    break;
                break;
            case (Constants.C.MenuStates.Options):
                homeMenu.GetComponent<CanvasGroup>().alpha = 0;
                break;
            case (Constants.C.MenuStates.Prestige):
                prestigeMenu.GetComponent<CanvasGroup>().alpha = 0;
                break;
            case (Constants.C.MenuStates.Abilities):
                abilityMenu.GetComponent<CanvasGroup>().alpha = 0;
                // The ability buttons are refreshed as that menu is left.
                AbilityMenu.s.UpdateButtons();
                break;
            case (Constants.C.MenuStates.Shop):
                shopMenu.GetComponent<CanvasGroup>().alpha = 0;
                break;
            case (Constants.C.MenuStates.Achievements):
                achievementsMenu.GetComponent<CanvasGroup>().alpha = 0;
                break;


        }

        // Update and Guild are only moved into place; their alpha and the bottom bar are not
        // changed here.
        switch (newState)
        {
            case (Constants.C.MenuStates.Buildings):
            case (Constants.C.MenuStates.Upgrades):
                ingameMenu.transform.localPosition = new Vector3(0, 0, 0);
                if (newState == Constants.C.MenuStates.Upgrades)
                {
                    // Buildings and Upgrades are two panels inside ingameMenu. The one not shown
                    // is pushed to local x 3000.
                    buildingsPanel.transform.localPosition = new Vector2(3000, buildingsPanel.transform.localPosition.y);
                    upgradesPanel.transform.localPosition = new Vector2(0, upgradesPanel.transform.localPosition.y);
                }
                else
                {
                    buildingsPanel.transform.localPosition = new Vector2(0, upgradesPanel.transform.localPosition.y);
                    upgradesPanel.transform.localPosition = new Vector2(3000, buildingsPanel.transform.localPosition.y);
                }
                // The bottom bar is placed for the in-game, prestige, shop and abilities menus.
                // Elsewhere it stays parked at 10 * distance.
                bottomPanel.transform.localPosition = new Vector3(0, BOTTOMBARY, 0);
                ingameMenu.GetComponent<CanvasGroup>().alpha = 1;
                IngameMenu.s.backgroundParticles.gameObject.SetActive(true);
                break;
            case (Constants.C.MenuStates.Options):
                homeMenu.transform.localPosition = new Vector3(0, 0, 0);
                homeMenu.GetComponent<CanvasGroup>().alpha = 1;
                break;
            case (Constants.C.MenuStates.Prestige):
                prestigeMenu.transform.localPosition = new Vector3(0, 0, 0);
                bottomPanel.transform.localPosition = new Vector3(0, BOTTOMBARY, 0);
                prestigeMenu.GetComponent<CanvasGroup>().alpha = 1;
                break;
            case (Constants.C.MenuStates.Shop):
                shopMenu.transform.localPosition = new Vector3(0, 0, 0);
                bottomPanel.transform.localPosition = new Vector3(0, BOTTOMBARY, 0);
                shopMenu.GetComponent<CanvasGroup>().alpha = 1;
                break;
            case (Constants.C.MenuStates.Abilities):
                abilityMenu.transform.localPosition = new Vector3(0, 0, 0);
                bottomPanel.transform.localPosition = new Vector3(0, BOTTOMBARY, 0);
                abilityMenu.GetComponent<CanvasGroup>().alpha = 1;
                break;
            case (Constants.C.MenuStates.Update):
                updateMenu.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case (Constants.C.MenuStates.Guild):
                guildMenu.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case (Constants.C.MenuStates.Achievements):
                achievementsMenu.transform.localPosition = new Vector3(0, 0, 0);
                achievementsMenu.GetComponent<CanvasGroup>().alpha = 1;
                break;

        }
        // Written last, so the fade-out switch above still sees the menu being left.
        curState = newState;
    }
    /// <summary>
    /// Resets all five bottom-bar buttons to their normal sprites, so each handler then highlights
    /// only its own button.
    /// </summary>
    public void clearBtns()
    {
        buildingsBt.image.sprite = colliders;
        upgradesBt.image.sprite = upgrades;
        prestigeBt.image.sprite = prestige;
        abilitiesBt.image.sprite = abilities;
        shopBt.image.sprite = shop;
    }
    public void optionsBtClick()
    {
        ChangeMenu(Constants.C.MenuStates.Options);
    }
    public void backBtClick()
    {
        // Back closes the stats overlay first when it is open. Otherwise it returns to the
        // buildings view.
        if (MyStats.s.isShowing)
        {
            MyStats.s.Close();
        }
        else
            buildingBtClick();
    }
    public void prestigeBtClick()
    {
        ChangeMenu(Constants.C.MenuStates.Prestige);
        clearBtns();
        prestigeBt.image.sprite = prestigeClicked;
    }
    public void shopBtClick()
    {
        ChangeMenu(Constants.C.MenuStates.Shop);
        clearBtns();
        shopBt.image.sprite = shopClicked;
    }
    public void abilityBtClick()
    {
        ChangeMenu(Constants.C.MenuStates.Abilities);
        clearBtns();
        abilitiesBt.image.sprite = abilitiesClicked;
        // Refreshed after the switch, once the ability menu is in place.
        AbilityMenu.s.UpdateOnMenuChange();
    }
    public void upgradeBtClick()
    {
        ChangeMenu(Constants.C.MenuStates.Upgrades);
        clearBtns();
        upgradesBt.image.sprite = upgradesClicked;
    }
    public void buildingBtClick()
    {
        ChangeMenu(Constants.C.MenuStates.Buildings);
        clearBtns();
        buildingsBt.image.sprite = collidersClicked;
    }
    public void guildBtClick()
    {
        ChangeMenu(Constants.C.MenuStates.Guild);
        clearBtns();                          
        upgradesBt.image.sprite = upgradesClicked;
    }
    public void antimatterBt()
    {
        // Shows a localized explanation of the currency as a toast.
        Toast.s.CreateToast(Constants.C.GetString("antimatter"), 2);
    }
    public void darkmatterBt()
    {
        Toast.s.CreateToast(Constants.C.GetString("darkmatter"), 2);
    }
}
