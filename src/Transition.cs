/*
 * Plays the scene-change mask. PlayFadeOutAnim blocks touches, destroys the word region's
 * butterfly if there is one, and shrinks the Mask child from max to min scale. PlayFadeInAnim
 * grows the mask back from min to max and lifts the touch block at the end. Both coroutines raise
 * a Lerp factor t by transVelo times Time.deltaTime at each fixed update, so they finish only if
 * transVelo is positive and min is below max.
 */
using ElbeLor.Pelnoro.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Transition : MonoBehaviour
{
    public float max;
    public float min;
    public float transVelo;
    private float x;
    private float y;
    private Transform maskTransform;
    private static Transition instance;

    public static Transition Instance { get { return instance; } }

    private void Awake()
    {
        instance = this;
        // Both coroutines scale this child, so a child named Mask must exist.
        maskTransform = transform.Find("Mask");
    }
    void Start()
    {
        Functions.Instance.UpdateCamera(gameObject, UIConfig.SortingLayerTransition, 10);
    }
    public void PlayFadeOutAnim()
    {
        TopCanvasManager.Instance.touchMask.SetActive(true);
        if (WordRegion.Instance != null)
        {
            if (WordRegion.Instance.butterFly != null)
            {
                Destroy(WordRegion.Instance.butterFly);
            }
        }
        StartCoroutine(SceneTransFadeOut());
    }
    public void PlayFadeInAnim()
    {
        StartCoroutine(SceneTransFadeIn());
    }

    IEnumerator SceneTransFadeOut()
    {
        x = max;
        y = max;
        float t = 0f;
        bool played = false;
        while (!played)
        {
            // The end test runs before the update, so the loop takes one more step after reaching
            // min; Lerp clamps t to 1 and holds the value at min. The non-short-circuit | gives
            // the same result as || here.
            if (x <= min | y <= min)
            {
                played = true;
            }
            x = Mathf.Lerp(max, min, t);
            y = Mathf.Lerp(max, min, t);
            maskTransform.localScale = new Vector3(x, y, 1);
            // For example, transVelo 2 with a step time of 0.02 s raises t by 0.04 per step and
            // reaches min after 25 steps.
            t += transVelo * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }
    IEnumerator SceneTransFadeIn()
    {
        float t = 0f;
        bool played = false;
        while (!played)
        {
            // Starts from the x and y left by the last fade-out. If none ran, they are still 0 and
            // the loop runs from min the same way.
            if (x >= max | y >= max)
            {
                played = true;
            }
            x = Mathf.Lerp(min, max, t);
            y = Mathf.Lerp(min, max, t);
            maskTransform.localScale = new Vector3(x, y, 1);
            t += transVelo * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
        // Touches are released only after the mask is back at full size.
        TopCanvasManager.Instance.touchMask.SetActive(false);
    }
}
