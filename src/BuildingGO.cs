/*
 * Scene references that a Building writes to, covering its slider, cost and info buttons, texts
 * and the transforms for its bar and image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BuildingGO : MonoBehaviour
{
    public int id;
    public Transform parent;
    public GameObject slider, image, cost, time, perSec, info, prod, lvlSlider;
    public Text costInfo, nameGO, perSecText, sliderTxt, lvlSliderTxt;
    public Image sliderFGImg;
    public RectTransform imageTF, sliderFGTF;
}
