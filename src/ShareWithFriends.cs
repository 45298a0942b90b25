/*
 * Takes a screenshot at the end of the current frame and saves it as a PNG in the persistent data
 * folder. It stores that file path in destination. ShareImage then sends that path as a file URI
 * in an Android send intent, so Share has to finish first or destination is still empty.
 */
using System.Collections;
using UnityEngine;
using ElbeLor.Pelnoro.Core;
using UnityEngine.UI;
using System.IO;

public class ShareWithFriends : MonoBehaviour
{
    bool isProcessing = false;
    string shareText = "Which Hollywood Movie does this PICTURE represent?\n";
    string gameLink = "Download the game on play store at \nhttps://play.google.com/store/apps/details?id=com.TGC.guessthemovie&pcampaignid=GPC_shareGame";
    string subject = "Rebus Guess The Movie Game";
    string imageName = "MyScreenshot";
    string destination = string.Empty;

    public void Share()
    {
        StartCoroutine(CaptureScreenShot());
    }

    /// <summary>
    /// Copies the whole screen, once the frame is drawn, into an RGB texture with no mipmaps.
    /// </summary>
    IEnumerator CaptureScreenShot()
    {
        // ReadPixels reads what has been drawn, so waiting for the end of the frame makes the
        // capture include the finished frame.
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        if (tex != null)
        {
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            // Apply uploads the read pixels to the texture before encoding.
            tex.Apply();
            byte[] txbyte = tex.EncodeToPNG();
            if (txbyte.Length > 0)
            {
                Debug.Log("Texture got");
                SaveTextureToFile(tex, "text.png");
            }
            // The texture is released after the PNG is already on disk.
            Destroy(tex);
        }
    }

    private void SaveTextureToFile(Texture2D tex, string fileName)
    {
        Debug.Log("Save the image data to file.");

        byte[] bytes = tex.EncodeToPNG();
        // Image path in the device
        string filePath = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        File.WriteAllBytes(filePath, bytes);
        // This path is what ShareImage later attaches.
        destination = filePath;
    }

    public void ShareImage()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction",
            intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "*/*");
        intentObject.Call<AndroidJavaObject>("putExtra",
            intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
        intentObject.Call<AndroidJavaObject>("putExtra",
            intentClass.GetStatic<string>("EXTRA_TEXT"), "This is my text to send.");

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>(
            "parse", "file://" + destination);
        intentObject.Call<AndroidJavaObject>("putExtra",
            intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

        // image attachment
        intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The intent is started from the current Unity activity, so this runs only on Android.
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}
