/*
 * Escape, which Unity also reports for Android's back button, returns to the buildings menu from
 * any other menu.
 */
using UnityEngine;

public class KeyboardInput : MonoBehaviour
{
    void Update()
    {
        if (MenuControl.s.curState != Constants.C.MenuStates.Buildings)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                MenuControl.s.buildingBtClick();
            }
        }
    }
}
