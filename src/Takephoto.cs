using UnityEngine;
using UnityEngine.UI;

public class Takephoto : MonoBehaviour
{
    public GameObject alertView;
    // Use this for initialization
    void Start()
    {
        alertView.SetActive(false);
        // Subscribed in Start and removed in OnDestroy, so the alert follows every screenshot saved meanwhile.
        ScreenshotManager.ScreenshotFinishedSaving += ScreenshotSaved;
    }

    void OnDestroy()
    {
        ScreenshotManager.ScreenshotFinishedSaving -= ScreenshotSaved;
    }

    public void screenshot()
    {
        StartCoroutine(ScreenshotManager.Save("MyScreenshot", "MyApp", true));
    }

    private void ScreenshotSaved()
    {
        Debug.Log("screenshot finished saving");
        // The alert opens a tenth of a second after the save event.
        Invoke("alertShow", 0.1f);
    }

    private void alertShow()
    {
        alertView.SetActive(true);
    }

    public void closeAlert()
    {
        alertView.SetActive(false);
    }
}
