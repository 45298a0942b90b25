/*
 * Reports level entries to a server: Awake publishes the component through the static Instance,
 * and StartLevel runs a coroutine that sends a GET carrying the level number and logs the reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
/// <summary>
/// 描    述：统计PV UV
/// </summary>
public class Analysis : MonoBehaviour {

    private static Analysis instance;
    public static Analysis Instance { get { return instance; } }


    // Use this for initialization
    void Awake()
    {
        // Instance is null until Awake runs; a later Awake replaces it.
        instance = this;
    }

    /// <summary>
    /// 进入关卡 lv 用于统计进入时的关卡
    /// </summary>
    public void StartLevel(int lv)
    {
        StartCoroutine(SubmitStartLevel(lv));
    }

#region REST
    private IEnumerator SubmitStartLevel(int lv)
    {
        // For level 3 this appends "?level=3".
        string url = NetworkConfig.UploadLevelEnterURL + "?level=" + lv;
        Debug.Log("SubmitStartLevel url " + url);
        using var www = UnityWebRequest.Get(url);
        yield return www.Send();
        string rawData = www.downloadHandler.text;
        // Any other reply text logs as a failure.
        if (rawData == "success")
        {
            Debug.Log("Successfully submitted start level data to server.");
        }
        else
        {
            Debug.Log("Failed to submit start level data");
        }
    }
    #endregion
}
