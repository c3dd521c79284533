// Stand-in for the ScreenshotManager plug-in (saves a screenshot to the phone's gallery): there is no
// screen to capture, so it writes a blank placeholder image beside the PlayerPrefs file, in a folder
// named after the album, then raises its event.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenshotManager
{
    public static event Action ScreenshotFinishedSaving;

    public static IEnumerator Save(string fileName, string albumName, bool callEndOfFrame)
    {
        if (callEndOfFrame)
        {
            yield return new WaitForEndOfFrame();
        }
        string folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.file)), albumName);
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, fileName + ".png"), Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        ScreenshotFinishedSaving?.Invoke();
    }
}
