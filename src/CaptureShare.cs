/*
 * Saves a Texture2D as a PNG in the app's persistent data folder and hands it, with text, to the
 * Android share sheet. ShareScreenshotWithText writes the file, then starts a coroutine that waits
 * until the file exists before calling Share. Share builds an ACTION_SEND intent through JNI and
 * launches a chooser from Unity's current activity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CaptureShare : MonoBehaviour
{
    public void ShareScreenshotWithText(string shareText, Texture2D screenshot)
    {
        string screenShotPath = Application.persistentDataPath + "/" + this.ScreenshotName;
        // An earlier screenshot with the same name is removed, so the write below replaces it.
        if (File.Exists(screenShotPath))
        {
            File.Delete(screenShotPath);
        }
        File.WriteAllBytes(screenShotPath, screenshot.EncodeToPNG());
        base.StartCoroutine(this.delayedShare(screenShotPath, shareText));
    }

    private IEnumerator delayedShare(string screenShotPath, string shareText)
    {
        // Polls every 0.05 seconds until the file is visible; if it never appears, the coroutine
        // keeps polling.
        while (!File.Exists(screenShotPath))
        {
            yield return new WaitForSeconds(0.05f);
        }
        this.Share(shareText, screenShotPath, string.Empty, string.Empty);
        yield break;
    }

    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[0]);
        intent.Call<AndroidJavaObject>("setAction", new object[]
        {
            intentClass.GetStatic<string>("ACTION_SEND")
        });
        AndroidJavaObject uri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", new object[]
        {
            "file://" + imagePath
        });
        intent.Call<AndroidJavaObject>("putExtra", new object[]
        {
            intentClass.GetStatic<string>("EXTRA_STREAM"),
            uri
        });
        intent.Call<AndroidJavaObject>("setType", new object[]
        {
            "image/png"
        });
        intent.Call<AndroidJavaObject>("putExtra", new object[]
        {
            intentClass.GetStatic<string>("EXTRA_TEXT"),
            shareText
        });
        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        // subject becomes the chooser's title; the delayed path passes an empty string.
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", new object[]
        {
            intent,
            subject
        });
        currentActivity.Call("startActivity", new object[]
        {
            chooser
        });
    }

    public string ScreenshotName = "screenshot.png";
}
