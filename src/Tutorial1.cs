/*
 * Runs the first tutorial: it masks words on the board and loops an animated hand and two lines
 * that trace a letter path on the pan. TutorialProgress picks the path in CheckStep: W, H, O while
 * it is 0, and H, O, W once it is above 0. ShowStepTwo sets progress to 1, swaps the info and mask
 * objects, and rebuilds the path. The animation is a chain of iTween tweens in which each
 * oncomplete names the next method, and the steps share the points array and the renderers. Awake
 * must run before Start, because CheckStep reads the renderers Awake collects and the pan that
 * Start finds.
 */
using System.Collections;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial1 : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake from the children in hierarchy order; there must be at least two renderers,
    /// because the first two are also held separately.
    /// </summary>
    LineRenderer[] lineRenderers;
    LineRenderer lineRenderer1, lineRenderer2;
    /// <summary>
    /// The pan's CenterPoint child, found in Start; CheckStep looks up the letter objects named W,
    /// H and O under it.
    /// </summary>
    GameObject pan;
    float interval;
    bool play;

    #region MonoBehaviour
    private void Awake()
    {
        instance = this;
        play = true;
        lineRenderers = gameObject.GetComponentsInChildren<LineRenderer>();
        lineRenderer1 = lineRenderers[0];
        lineRenderer2 = lineRenderers[1];

        UpdateCamera();

    }

    public void UpdateCamera()
    {
        // Binds the canvas to the current main camera and puts it on the UI sorting layer at the
        // dialog order; it can be called again if the main camera changes.
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        gameObject.GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
    }

    public void UpdateMaskPosition()
    {
        WordRegion.Instance.GetRegion("WHO", mask1);
        WordRegion.Instance.GetRegion("HOW", mask2);
    }

    void Start()
    {
        GameObject wordRegion = WordRegion.Instance.gameObject;
        pan = Pan.Instance.transform.Find("CenterPoint").gameObject;

        // Shrinks the word region to 80% and lifts it 30 local units; the mask lookups below come
        // after this, so they see the moved region.
        Vector3 pos = wordRegion.transform.localPosition;
        wordRegion.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        wordRegion.transform.localPosition = new Vector3(pos.x, pos.y + 30, pos.z);

        WordRegion.Instance.GetRegion("WHO", mask1);
        WordRegion.Instance.GetRegion("HOW", mask2);

        // Centres the pan mask on the pan in world space.
        panMask.transform.position = Pan.Instance.transform.position;

        CheckStep();
        hand.SetActive(true);
        playing = true;
        if (UserData.Instance.GetService().TutorialProgress > 0)
        {
            ShowStepTwo();
        }
        else
        {
            // Starts the endless loop LineEmerge, HandEmerge, HandMove, HandMoveStep2, HandVanish,
            // LineVanish, then LineEmerge again; ShowStepTwo starts it itself.
            LineEmerge();
        }
    }

    private void OnEnable()
    {
        // Turns off click events on all game buttons while this tutorial is enabled.
        GameSceneUIManager.Instance.ToggleAllBtnClickEvents(false);
    }
    #endregion

    /// <summary>
    /// Rebuilds points from the letters under the pan and lays the lines along them. Renderer i
    /// takes points starting at index i, so two renderers of two positions each give renderer 0
    /// points 0 to 1 and renderer 1 points 1 to 2, which forms one joined path; for each renderer,
    /// its index plus its positionCount must not exceed 3.
    /// </summary>
    void CheckStep()
    {
        if (UserData.Instance.GetService().TutorialProgress == 0)
        {
            points = new Vector3[3];
            points[0] = pan.transform.Find("W").position;
            points[1] = pan.transform.Find("H").position;
            points[2] = pan.transform.Find("O").position;
            for (int i = 0; i < points.Length; ++i)
            {
                // Zeroed so the lines and the hand lie in the z = 0 plane, whatever depth the
                // letters have.
                points[i].z = 0;
            }

            for (int i = 0; i < lineRenderers.Length; ++i)
            {
                for (int j = 0; j < lineRenderers[i].positionCount; ++j)
                {
                    lineRenderers[i].SetPosition(j, points[j + i]);
                }
            }
        }
        else
        {
            // Step two traces H, O, W instead.
            points = new Vector3[3];
            points[0] = pan.transform.Find("H").position;
            points[1] = pan.transform.Find("O").position;
            points[2] = pan.transform.Find("W").position;
            for (int i = 0; i < points.Length; ++i)
            {
                points[i].z = 0;
            }

            for (int i = 0; i < lineRenderers.Length; ++i)
            {
                for (int j = 0; j < lineRenderers[i].positionCount; ++j)
                {
                    lineRenderers[i].SetPosition(j, points[j + i]);
                }
            }
        }
    }

    /// <summary>
    /// Set in Awake, so it holds the Tutorial1 that woke most recently.
    /// </summary>
    private static Tutorial1 instance;
    public static Tutorial1 Instance
    {
        get
        {
            return instance;
        }
    }

    public GameObject info1, info2;
    public GameObject hand;
    public GameObject mask1, mask2;

    public GameObject panMask;

    float t1, t2;
    Vector3[] points;

    /// <summary>
    /// Saves progress 1, resets the timing fields and restarts the loop from LineEmerge, so the
    /// animation now follows the step-two path.
    /// </summary>
    public void ShowStepTwo()
    {
        info1.SetActive(false);
        info2.SetActive(true);
        mask1.SetActive(false);
        mask2.SetActive(true);
        // Must come before CheckStep, which branches on this value.
        UserData.Instance.GetService().TutorialProgress = 1;

        CheckStep();

        t1 = 0;
        t2 = 0;
        for (int i = 0; i < lineRenderers.Length; ++i)
        {
            for (int j = 0; j < lineRenderers[i].positionCount; ++j)
            {
                lineRenderers[i].SetPosition(j, points[j + i]);
            }
        }

        play = true;
        interval = 0;
        LineEmerge();
    }

    bool playing;
    /// <summary>
    /// Stops the tweens on the hand and on the first line's object, which carries both line fades,
    /// so no pending oncomplete fires and the loop halts; the hand and both lines are then hidden
    /// with zero alpha.
    /// </summary>
    public void StopTutorial1Anim()
    {
        iTween.Stop(hand);
        iTween.Stop(lineRenderer1.gameObject);
        hand.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        lineRenderer1.GetComponent<LineRenderer>().material.color = new Color(1, 1, 1, 0);
        lineRenderer2.GetComponent<LineRenderer>().material.color = new Color(1, 1, 1, 0);
    }
    /// <summary>
    /// Reactivates the hand and the first line and restarts the loop at LineEmerge; points keeps
    /// the path from the last CheckStep.
    /// </summary>
    public void ShowTutorial1Anim()
    {
        hand.SetActive(true);
        lineRenderer1.gameObject.SetActive(true);
        LineEmerge();

    }
    /// <summary>
    /// iTween calls the onupdate and oncomplete methods by name on their target, so renaming any
    /// step breaks the chain. One cycle takes 0.9 s here, 0.6 s in HandEmerge, 1.2 s for the two
    /// moves, 0.6 s in HandVanish and 0.4 s in LineVanish, about 3.7 s in all.
    /// </summary>
    void LineEmerge()
    {
        Hashtable ht = new Hashtable();
        ht.Add("from", 0);
        ht.Add("to", 1);
        ht.Add("onupdate", "UpdateLineAlpha");
        ht.Add("onupdatetarget", gameObject);
        ht.Add("oncomplete", "HandEmerge");
        ht.Add("oncompletetarget", gameObject);
        ht.Add("time", 0.2f);
        ht.Add("delay", 0.7f);
        // The fade tween lives on the first line's object, but UpdateLineAlpha fades every
        // renderer.
        iTween.ValueTo(lineRenderer1.gameObject, ht);
    }

    void HandEmerge()
    {
        // Snaps the hand to the path start before fading it in, because HandMoveStep2 left it at
        // the end.
        hand.transform.position = points[0];
        Hashtable ht0 = new Hashtable();
        ht0.Add("from", 0);
        ht0.Add("to", 1);
        ht0.Add("onupdate", "UpdateHandAlpha");
        ht0.Add("onupdatetarget", gameObject);
        ht0.Add("oncomplete", "HandMove");
        ht0.Add("oncompletetarget", gameObject);
        ht0.Add("time", 0.4f);
        ht0.Add("delay", 0.2f);
        iTween.ValueTo(hand, ht0);
    }

    void HandMove()
    {
        Hashtable ht0 = new Hashtable();
        ht0.Add("position", points[1]);
        ht0.Add("time", 0.6f);
        ht0.Add("oncomplete", "HandMoveStep2");
        ht0.Add("oncompletetarget", gameObject);
        ht0.Add("easetype", iTween.EaseType.linear);
        // A linear 0.6 s move from points[0] to points[1]; HandMoveStep2 continues to points[2].
        iTween.MoveTo(hand, ht0);
    }

    void HandMoveStep2()
    {
        Hashtable ht0 = new Hashtable();
        ht0.Add("position", points[2]);
        ht0.Add("time", 0.6f);
        ht0.Add("oncomplete", "HandVanish");
        ht0.Add("easetype", iTween.EaseType.linear);
        ht0.Add("oncompletetarget", gameObject);
        iTween.MoveTo(hand, ht0);
    }

    void HandVanish()
    {
        Hashtable ht0 = new Hashtable();
        ht0.Add("from", 1);
        ht0.Add("to", 0);
        ht0.Add("onupdate", "UpdateHandAlpha");
        ht0.Add("onupdatetarget", gameObject);
        ht0.Add("oncomplete", "LineVanish");
        ht0.Add("oncompletetarget", gameObject);
        ht0.Add("time", 0.4f);
        ht0.Add("delay", 0.2f);
        iTween.ValueTo(hand, ht0);
    }

    void LineVanish()
    {
        Hashtable ht = new Hashtable();
        ht.Add("from", 1);
        ht.Add("to", 0);
        ht.Add("onupdate", "UpdateLineAlpha");
        ht.Add("onupdatetarget", gameObject);
        // Fading out ends by calling LineEmerge again, which closes the loop.
        ht.Add("oncomplete", "LineEmerge");
        ht.Add("oncompletetarget", gameObject);
        ht.Add("time", 0.2f);
        ht.Add("delay", 0.2f);
        iTween.ValueTo(lineRenderer1.gameObject, ht);
    }

    void UpdateHandAlpha(float alpha)
    {
        hand.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
    }

    void UpdateLineAlpha(float alpha)
    {
        // Each renderer's material gets white with the given alpha.
        for (int i = 0; i < lineRenderers.Length; ++i)
        {
            lineRenderers[i].GetComponent<LineRenderer>().material.color = new Color(1, 1, 1, alpha);
        }
    }
}
