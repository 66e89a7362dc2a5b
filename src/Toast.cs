using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Shows toasts, how mobile games do
public class Toast : MonoBehaviour {
    public GameObject prefab;
    public static Toast s;

    private void Awake() {
        s = this;
    }

    public void CreateToast(string msg, float duration){
        StartCoroutine(SendToast(msg, duration));
    }

    //Turn on and off the toast bar. Contains 0.2f delay so the "outro" animation can be seen
    private IEnumerator SendToast(string msg, float duration){
        // Each call makes its own toast from the prefab, so several toasts can be on screen at
        // once.
        GameObject panel = Instantiate(prefab);

        panel.transform.SetParent(Controller.s.canvas, false);
        panel.GetComponentInChildren<Button>().onClick.AddListener(() => {
            Destroy(panel);
        });
        panel.transform.GetChild(0).GetChild(0).GetComponentInChildren<Text>().text = msg;


        yield return new WaitForSeconds(duration);
        // The player may already have closed the toast with its button, so the panel is checked
        // before each step.
        if(panel != null){
            panel.GetComponent<Animator>().SetTrigger("end");
        }

        // The 0.2 s wait lets the end animation play before the panel is destroyed.
        yield return new WaitForSeconds(0.2f);
        if(panel != null){
            Destroy(panel);
        }
    }
}
