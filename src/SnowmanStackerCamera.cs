/*
 * Moves an orthographic camera up toward a target while a coroutine sways it sideways and rolls it
 * once it is high enough. Update eases y toward targetPos, applies the x and roll that LerpX
 * writes, and passes each frame's vertical step, negated, to the background. When the camera nears
 * the horizontal target, the side flips and a new target is placed around the top snowball.
 * BackToOriginalPos heads home and pulls x back in step with the height left to descend. Reset
 * snaps everything back at once, and ResetValues adopts the current pose as the new origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnowmanStackerCamera : MonoBehaviour
{
    #region Members

    public delegate void IsCameraResetted();
    /// <summary>
    /// Static event raised when Update leaves the camera exactly at originalPos.
    /// </summary>
    public static IsCameraResetted OnCameraResetted;
    public Vector3 originalPos;
    public float originalZoom;
    public float originalRotation;
    public GameObject snow;
    public float movingSpeed = 0.007f;
    public float tiltSpeed = 0.05f;
    public float zoomSpeed = 8f;
    public float zoomFactor = 0.5f;
    public float xAmplitude = 3;
    [Range(0f, 1f)]
    public float xAmplitudeGrowingAddition = 0.05f;
    [Range(0f, 1f)]
    public float xAmplitudeFactor = 0.01f;
    public int ballsAmountXAmplitudeIncrease = 4;
    public float swayAngle = 4;
    public SnowmanStackerBackground ssBg;
    private Transform tr;
    private Camera cam;
    private Vector3 targetPos;
    private float targetRotation;
    private bool xDir = true;
    private bool transitioning;
    /// <summary>
    /// The sway is held off while yPos is below this height.
    /// </summary>
    private float ignoreSwayHeight = 20;
    private float lerpTime = 10;
    private float xAmplitudeFactorOriginal;
    // smoothed position
    private float xPos;
    private float yPos;
    //the z rotation of the camera
    private float zRot;
    //how many balls have been placed since last amp increase
    private int curBallSpan;
    private bool _isResetting;
    public float currTime;
    public Snowman Snowman;

    private Coroutine MoveBackCoroutine;
    #endregion

    public Camera Camera
    {
        get
        {
            return cam;
        }
    }

    public static SnowmanStackerCamera instance;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        tr = transform;
        cam = GetComponent<Camera>();
        ssBg = GetComponentInChildren<SnowmanStackerBackground>();
        originalPos = transform.position;
        originalZoom = cam.orthographicSize;
        originalRotation = transform.rotation.eulerAngles.z;

        xAmplitudeFactorOriginal = xAmplitudeFactor;
        targetPos = originalPos;
        targetRotation = originalRotation;

        xPos = targetPos.x;
        yPos = targetPos.y;
        zRot = targetRotation;

        StartCoroutine(LerpX());
    }

    // Update is called once per frame
    void Update()
    {
        if (PauseController.IsPaused)
        {
            return;
        }

        // All movement, including the sway values in xPos and zRot, is applied only while the
        // transform differs from targetPos.
        if (tr.position != targetPos)
        {
            float startY = tr.position.y;

            currTime += Time.deltaTime;
            if (currTime > lerpTime)
                currTime = lerpTime;
            // currTime is capped at lerpTime, so the fraction climbs from 0 to 1. Because yPos
            // lerps from its own latest value, the approach speeds up over time: after 1 s of a 10
            // s lerpTime, each frame covers 10% of the remaining gap.
            var perc = currTime / lerpTime;
            yPos = Mathf.Lerp(yPos, targetPos.y, perc);

            tr.position = new Vector3(xPos, yPos, originalPos.z);
            tr.eulerAngles = new Vector3(0, 0, zRot);

            // The background's grains, objects and stars are moved by the opposite of the camera's
            // step; moving up 0.2 passes -0.2.
            ssBg.OnCameraMoved(-(yPos - startY));

            if (tr.position == originalPos)
            {
                if (OnCameraResetted != null)
                    OnCameraResetted();
            }

            //check for xDir
            // if wanting to go right and getting close, switch to left
            if (xDir)
            {
                // Within 0.5 units of the horizontal target in the travel direction, the side
                // flips; ToggleXDirection does nothing while heading home.
                if (targetPos.x - tr.position.x < 0.5f)
                {
                    ToggleXDirection();
                }
            }
            else if (!xDir)
            {
                // same but left
                if (tr.position.x - targetPos.x < 0.5f)
                {
                    ToggleXDirection();
                }
            }
        }
    }

    /// <summary>
    /// The transitioning flag ignores repeated calls until Reset or ResetValues clears it.
    /// StopAllCoroutines ends LerpX, so the sway no longer writes xPos. currTime restarts so the y
    /// lerp eases from zero again.
    /// </summary>
    public void BackToOriginalPos()
    {
        if (!transitioning)
        {
            transitioning = true;
            StopAllCoroutines();
            targetPos = originalPos;
            MoveBackCoroutine = StartCoroutine(BackToStart(tr.position));
            instance.currTime = 0;
        }
    }

    public void SetTargetPos(Vector3 newTargetPos)
    {
        targetPos = newTargetPos;
    }

    public void AddTargetPos(Vector3 addTargetPos)
    {
        targetPos += addTargetPos;
    }

    public void ToggleXDirection()
    {
        // Going back keeps the original position as the target.
        if (transitioning)
            return;

        if (xDir)
        {
            // The x target is offset from the top snowball by xAmplitude * xAmplitudeFactor, and
            // the roll is swayAngle times that amount, with the opposite sign. For example,
            // amplitude 3, factor 0.01 and angle 4 give an offset of 0.03 and a roll of 0.12
            // degrees.
            targetPos.x = -xAmplitude * xAmplitudeFactor + Snowman.GetTopSnowball().transform.position.x;
            targetRotation = swayAngle * xAmplitude * xAmplitudeFactor;
        }
        else
        {
            targetPos.x = xAmplitude * xAmplitudeFactor + Snowman.GetTopSnowball().transform.position.x;
            targetRotation = -swayAngle * xAmplitude * xAmplitudeFactor;
        }

        xDir = !xDir;
    }

    /// <summary>
    /// Every ballsAmountXAmplitudeIncrease calls, the factor grows by xAmplitudeGrowingAddition and
    /// is clamped to at most 1. With 4 and 0.05, a factor of 0.01 becomes 0.06 on the fourth call.
    /// </summary>
    public void IncreaseXAmplitude()
    {
        curBallSpan++;
        if (curBallSpan >= ballsAmountXAmplitudeIncrease)
        {
            xAmplitudeFactor = Mathf.Clamp01(xAmplitudeFactor + xAmplitudeGrowingAddition);
            curBallSpan = 0;
        }
    }

    /// <summary>
    /// Snaps position, zoom, roll and amplitude back to the stored originals and resets the
    /// background. LerpX is restarted only after all coroutines stop, so a single sway chain runs.
    /// </summary>
    public void Reset()
    {
        if (MoveBackCoroutine != null)
        {
            StopCoroutine(MoveBackCoroutine);
        }
        StopAllCoroutines();
        transitioning = false;
        targetPos = originalPos;
        targetRotation = originalRotation; ;
        tr.position = originalPos;
        cam.orthographicSize = originalZoom;
        tr.rotation = Quaternion.Euler(0, 0, originalRotation);
        xAmplitudeFactor = xAmplitudeFactorOriginal;
        xPos = originalPos.x;
        yPos = originalPos.y;
        zRot = 0;
        currTime = 0;

        StartCoroutine(LerpX());
        ssBg.Reset();
    }

    /// <summary>
    /// Takes the current transform and amplitude factor as the new originals and targets; LerpX
    /// keeps running.
    /// </summary>
    public void ResetValues()
    {
        if (MoveBackCoroutine != null)
        {
            StopCoroutine(MoveBackCoroutine);
        }
        transitioning = false;
        originalPos = transform.position;
        originalZoom = cam.orthographicSize;
        originalRotation = transform.rotation.eulerAngles.z;
        xAmplitudeFactorOriginal = xAmplitudeFactor;
        targetPos = originalPos;
        targetRotation = originalRotation;

        xPos = targetPos.x;
        yPos = targetPos.y;
        zRot = targetRotation;

    }

    public void SetActive(bool val)
    {
        ResetValues();
    }

    // this coroutine will interpolate the position from its current point linearly to the original pre-entrance to levels
    IEnumerator BackToStart(Vector3 startPosition)
    {
        // totalDistance is the starting height above the origin. Each frame the remaining height
        // divided by it sets how far x still sits toward the start x: starting 10 above with 4
        // left puts x 40% of the way from the original x to the start x.
        float totalDistance = startPosition.y - originalPos.y;
        float currentDistance = totalDistance;

        if (Mathf.Abs(totalDistance) < 0.01f) // this occurs when the camera didn't go up at all during the run
        {
            yield break;
        }

        // This loop runs until Reset or ResetValues stops the coroutine.
        while (true)
        {
            currentDistance = tr.position.y - originalPos.y;
            var perc = Mathf.Clamp01(currentDistance / totalDistance);
            var newX = Mathf.Lerp(originalPos.x, startPosition.x, perc);

            Vector3 pos = tr.position;
            pos.x = newX;
            tr.position = pos;
            // Update places the camera at xPos, so xPos follows the way back too.
            xPos = newX;
            yield return 0;
        }
    }

    /// <summary>
    /// Each pass waits a frame while yPos is below ignoreSwayHeight. Otherwise it eases x and roll
    /// with a sine curve from the current transform to the targets captured at the start, over
    /// 1/tiltSpeed seconds (20 s at 0.05). It then starts a fresh copy of itself, so targets
    /// changed mid-swing apply only on the next pass.
    /// </summary>
    IEnumerator LerpX()
    {
        if (yPos < ignoreSwayHeight)
        {
            yield return null;
            StartCoroutine(LerpX());
        }
        else
        {
            float newX = targetPos.x;
            float t = 0;
            float startingX = tr.position.x;
            float newRot = targetRotation;
            float startingRot = tr.rotation.eulerAngles.z;

            while (t < 1f)
            {
                t += Time.deltaTime * tiltSpeed;

                xPos = Mathf.Lerp(startingX, newX, Utilities.Easing.EaseInOut(t, Utilities.EasingType.Sine));
                zRot = Mathf.LerpAngle(startingRot, newRot, Utilities.Easing.EaseInOut(t, Utilities.EasingType.Sine));

                yield return 0;
            }

            SFXManager.CallTowerTumbling(this);
            StartCoroutine(LerpX());
        }
    }
}
