using UnityEngine;
using UnityEngine.UI;

//Make a click sound when player click a button. Was created to not repeat same code
[RequireComponent(typeof(Button))]
public class ClickSound : MonoBehaviour {
	/// <summary>
	/// The Button is looked up again on every access, and RequireComponent makes sure one is always
	/// present.
	/// </summary>
	private Button button { get { return GetComponent<Button>(); } }

	private void Start () {
        button.onClick.AddListener(() => {
            Music.s.PlayButtonClick();
        });
	}
}
