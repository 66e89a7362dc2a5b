using UnityEngine;
using UnityEngine.UI;

// Panel, which opens when you press on Tutorial button. Is saved as Prefab.
public class TutorialPanel : MonoBehaviour {
    public static TutorialPanel s;
    //Visible tutorial button, blinks until the tutorial was opened
    public GameObject tutorialBt;
    public GameObject pointer;
	public ScrollRect scrollRect;

    public bool tutRead;

	public Transform accordion;

    private void Awake() {
        s = this;
    }

    //Enables pointer and sets 'available' param to true, so mr. blinky can animate
    public void Blink(){
        pointer.SetActive(true);
        tutorialBt.GetComponent<Animator>().SetBool("available", true);
    }

    public void Open(){
        // Opening the tutorial marks it as read and stops the button from blinking.
        tutRead = true;
        pointer.SetActive(false);
        tutorialBt.GetComponent<Animator>().SetBool("available", false);
		GetComponent<Animator>().SetTrigger("show");
		// A large downward velocity sends the scroll view back toward its top when it opens.
		scrollRect.velocity = new Vector2(0, -10000);
    }

    //Hide Tutorial
    public void Close(){
        GetComponent<Animator>().SetTrigger("hide");
    }
}
