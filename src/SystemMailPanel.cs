using UnityEngine;
using UnityEngine.UI;

//An entry in the System Mail panel. It can open and close.
public class SystemMailEntry : MonoBehaviour {
	public GameObject message;

    //Activate or deactivate the message the entry is controlling
	public void Click(){
        message.SetActive(!message.activeSelf);
        // The parent layout is rebuilt right away so the list resizes in the same frame the
        // message opens or closes.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
	}
}

//Panel, which shows all the system mails (like game breaking or updates)
public class SystemMailPanel : MonoBehaviour {
    public static SystemMailPanel s;

    private void Awake() {
        s = this;
    }

    public void Show(){
        s.GetComponent<Animator>().SetTrigger("show");
    }

    public void Close(){
        s.GetComponent<Animator>().SetTrigger("hide");
    }
}
