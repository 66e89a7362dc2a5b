/*
 * UI references that an Artifact writes its texts, image and buttons to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ArtifactGO : MonoBehaviour
{
  public Text lvlTxt, costTxt, nameTxt, infoTxt;
  public Image image;
  public Button buyBt, sellBt;
}
