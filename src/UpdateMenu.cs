using UnityEngine;

public class UpdateMenu : MonoBehaviour
{

    //open Google PlayStore to update
    public void DownloatBt()
    {
        // The app quits right after opening the store page, so the update can be installed.
        Application.OpenURL(Constants.C.GoogleURL);
        Application.Quit();
    }
}
