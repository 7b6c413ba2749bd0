/*
 * Shows and hides a UI rect by sliding it in from an edge or by scaling it, optionally with a
 * CanvasGroup fade, following an animation curve over a set time. Init pins the anchors for the
 * chosen style, then derives the shown and hidden positions from the rect size. Show and Hide call
 * Init themselves if Awake has not run yet. Each transition is a coroutine that replaces any
 * running one and ends by setting the object's active state, so a hidden panel is also inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class Panel : MonoBehaviour
{
    public enum TransitionStyle
    {
        SlideTop,
        SlideBottom,
        SlideLeft,
        SlideRight,
        Scale
    }

    [Tooltip("How should the panel show and hide itself")]
    public TransitionStyle transitionStyle = TransitionStyle.Scale;

    [Tooltip("Should the panel start hidden or not. NOTE: panel should start enabled")]
    public bool startHidden = true;

    [Tooltip("Should the panel use alpha fading according to the time")]
    public bool useAlphaFade = false;

    [Tooltip("The curve of the style the panel should take in it's animation")]
    [Header("Show")]
    public AnimationCurve showCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    [Tooltip("The time it takes to play the show animation")]
    public float showTime = 0.5f;

    [Tooltip("The curve of the style the panel should take in it's animation")]
    [Header("Hide")]
    public AnimationCurve hideCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));

    [Tooltip("The time it takes to play the show animation")]
    public float hideTime = 0.5f;

    /// <summary>
    /// Both positions are computed once in Init from the rect size at that moment. Only the sliding
    /// axis is set; the other axis stays 0 and is written to anchoredPosition during transitions.
    /// </summary>
    private Vector2 showPosition = Vector2.zero;
    private Vector2 hidePosition = Vector2.zero;
    private RectTransform thisRect;
    private CanvasGroup alphaGroup;
    /// <summary>
    /// Lets Show or Hide run Init before Awake, for example on a panel whose object has never been
    /// active. Awake then skips Init.
    /// </summary>
    private bool initialized;

    void Awake() {
        if (!initialized) Init();
    }

    void Init()
    {
        initialized = true;
        thisRect = GetComponent<RectTransform>();

        ChangeAnchors();
        SetPosition();

        if (useAlphaFade)
        {
            GetOrAddAlphaGroup();
        }
    }

    /// <summary>
    /// Pins the rect to the edge it slides from. SlideTop anchors to the bottom edge and
    /// SlideBottom to the top edge. SlideLeft anchors to the right edge with a right pivot, and
    /// SlideRight to the left edge with a left pivot. Scale stretches over the parent.
    /// </summary>
    void ChangeAnchors()
    {
        switch (transitionStyle)
        {
            case TransitionStyle.SlideTop:
                thisRect.anchorMin = Vector2.zero;
                thisRect.anchorMax = Vector2.right;
                break;
            case TransitionStyle.SlideBottom:
                thisRect.anchorMin = Vector2.up;
                thisRect.anchorMax = Vector2.one;
                break;
            case TransitionStyle.SlideLeft:
                thisRect.anchorMin = Vector2.right;
                thisRect.anchorMax = Vector2.one;
                thisRect.pivot = new Vector2(1, 0.5f);
                break;
            case TransitionStyle.SlideRight:
                thisRect.anchorMin = Vector2.zero;
                thisRect.anchorMax = Vector2.up;
                thisRect.pivot = new Vector2(0, 0.5f);
                break;
            case TransitionStyle.Scale:
                thisRect.anchorMin = Vector2.zero;
                thisRect.anchorMax = Vector2.one;
                break;
        }
    }

    public void GetOrAddAlphaGroup()
    {
        alphaGroup = GetComponent<CanvasGroup>();
        if (alphaGroup == null)
        {
            alphaGroup = this.gameObject.AddComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// Reads the rect size after ChangeAnchors, so it must run second. For example, SlideLeft with
    /// width 400 is shown at x 0 against the right edge and hidden at x 400, one width further
    /// right.
    /// </summary>
    void SetPosition()
    {
        switch (transitionStyle)
        {
            case TransitionStyle.SlideTop:
                showPosition.y = 0;
                hidePosition.y = -1 * thisRect.rect.height;
                break;
            case TransitionStyle.SlideBottom:
                showPosition.y = -1 * thisRect.rect.height;
                hidePosition.y = 0;
                break;
            case TransitionStyle.SlideLeft:
                showPosition.x = 0;
                hidePosition.x = thisRect.rect.width;
                break;
            case TransitionStyle.SlideRight:
                showPosition.x = 0;
                hidePosition.x = -thisRect.rect.width;
                break;
            case TransitionStyle.Scale:
                showPosition = thisRect.anchoredPosition;
                hidePosition = thisRect.anchoredPosition;
                break;
        }

        // A panel that starts hidden is deactivated here, and Show reactivates it.
        if (startHidden)
        {
            thisRect.anchoredPosition = hidePosition;
            this.gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        if (!initialized)
            Init();
        // Activation must come first, because a coroutine cannot start on an inactive object.
        this.gameObject.SetActive(true);
        // A transition still running would end after this one and undo it.
        StopAllCoroutines();
        StartCoroutine(StartTransition(true));
    }

    public void Hide()
    {
        if (!initialized)
            Init();
        // Skipped when the object is inactive, since StartCoroutine would fail there. A panel that
        // is already hidden simply stays hidden.
        if (isActiveAndEnabled)
        {
            StopAllCoroutines();
            StartCoroutine(StartTransition(false));
        }
    }

    IEnumerator StartTransition(bool show)
    {
        float timer = 0;
        float progress = 0;
        Vector2 newpos = (show) ? showPosition : hidePosition;
        while (progress < 1)
        {
            timer += Time.deltaTime;
            // For example, a showTime of 0.5 with 0.02 s frames reaches 1 after 25 frames.
            progress = timer / (show ? showTime : hideTime);
            if (progress > 1)
                progress = 1;
            var curve = show ? showCurve : hideCurve;
            float curveProgress = curve.Evaluate(progress);
            if (transitionStyle == TransitionStyle.SlideLeft || transitionStyle == TransitionStyle.SlideRight)
            {
                // The curve value blends from the hide position to the show position, and
                // Mathf.Lerp clamps it to 0..1. The defaults make the show curve rise from 0 to 1
                // and the hide curve fall from 1 to 0.
                newpos.x = Mathf.Lerp(hidePosition.x, showPosition.x, curveProgress);
            }
            else if (transitionStyle == TransitionStyle.SlideBottom || transitionStyle == TransitionStyle.SlideTop)
            {
                newpos.y = Mathf.Lerp(hidePosition.y, showPosition.y, curveProgress);
            }
            else
            {
                // Uses the unclamped Lerp below, so a curve that overshoots 1 scales the panel
                // past full size, unlike the clamped slides.
                transform.localScale = Vector3.one * Lerp(0, 1, curveProgress);
            }
            thisRect.anchoredPosition = newpos;
            if (useAlphaFade)
            {
                // Alpha follows linear time progress, not the curve.
                alphaGroup.alpha = (show) ? progress : 1 - progress;
            }
            yield return null;
        }
        // Snaps to the exact end position, then leaves the object inactive after a hide.
        thisRect.anchoredPosition = (show) ? showPosition : hidePosition;
        this.gameObject.SetActive(show);
    }

    float Lerp(float from, float to, float progress)
    {
        return from + (to - from) * progress;
    }
}
