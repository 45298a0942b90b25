/*
 * Full-screen overlay with a spinning image that other code shows and hides through Enable and
 * Disable. Awake moves it under the object named UI, binds its canvas to the main camera and
 * starts it hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MaskDlg : MonoBehaviour
{
    private Canvas canvas;
    public Image image;

    private static MaskDlg instance;

    public static MaskDlg Instance
    {
        get { return instance; }
    }

    void Awake()
    {
		gameObject.transform.SetParent (GameObject.Find ("UI").transform);
        instance = this;
        canvas = gameObject.GetComponentInChildren<Canvas>();
        canvas.worldCamera = Camera.main;
        Disable();
    }

    void Start()
    {

    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }
    public void Disable()
    {
        gameObject.SetActive(false);
    }
    void OnEnable()
    {
        if (canvas != null)
        {
            canvas.worldCamera = Camera.main;
        }

        #region Tween
        Hashtable tweenParams = new Hashtable();
        tweenParams.Add("z", 1);
        tweenParams.Add("time", 2.4);
        tweenParams.Add("easeType", iTween.EaseType.linear);
        tweenParams.Add("loopType", "loop");
        // iTween's RotateBy counts in full turns, so a z of 1 is one turn every 2.4 seconds,
        // repeated.
        iTween.RotateBy(image.gameObject, tweenParams);
        #endregion
    }
    void OnDisable()
    {
        
    }
}
