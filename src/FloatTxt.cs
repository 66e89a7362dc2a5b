/*
 * Spawns short-lived floating "+value" labels inside a shared container. The double overload
 * formats through Converter and shows nothing while HomeMenu.numbersOn is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatTxt : MonoBehaviour
{
    public static FloatTxt s;
	public GameObject floatTxt;
	public Transform container;

    private void Awake()
    {
        s = this;
    }

    public void Init(string val, float x, float y, Color color, float speed,int size)
	{
		var popUpInstance = Instantiate(floatTxt);
		popUpInstance.transform.SetParent(container, false);
		popUpInstance.transform.position = new Vector3(x, y,1f);
		popUpInstance.GetComponentInChildren<Text>().text = "+" + val;
		popUpInstance.GetComponentInChildren<Text>().color = color;
        popUpInstance.GetComponentInChildren<Animator>().speed = speed;
        popUpInstance.GetComponentInChildren<Text>().fontSize = size;
		// Lifetime is 1 / speed seconds, the inverse of the animator speed: a speed of 0.5 keeps
		// the label for 2 seconds.
		Destroy(popUpInstance.gameObject, 1 / speed);
    }

	public void Init(double val, float x, float y, Color color, float speed, int size)
	{
		if (HomeMenu.numbersOn)
		{
			Init(Converter.Convert(val), x, y, color, speed, size);
		}
	}
}
