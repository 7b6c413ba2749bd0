/*
 * Supplies coroutines that the caller starts with StartCoroutine to tween a transform, an Image
 * colour, a CanvasGroup alpha or a scale over a given time. Each advances by Time.deltaTime,
 * clamps progress to [0,1] and reshapes it with an optional AnimationCurve, using linear progress
 * when the curve is null. Each ends on the frame progress reaches 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialTween : MonoBehaviour {

    public IEnumerator Translation (Transform obj, Transform start, Transform end, float time, AnimationCurve curve = null) 
    {
        float timer = 0;
        float progress = 0;

        while (progress < 1) {

            timer += Time.deltaTime;
            // With time 0, any elapsed time divides to infinity, which clamps to 1 and ends the
            // tween on its first frame.
            progress = Mathf.Clamp01(timer / time);

            float curveProgress = curve != null ? curve.Evaluate(progress) : progress;
            // Start and end are read again every frame, so moving those transforms during the
            // tween changes the path.
            obj.localPosition = Vector3.Lerp(start.localPosition, end.localPosition, curveProgress);
            obj.localScale = Vector3.Lerp(start.localScale, end.localScale, curveProgress);
			
			Vector3 targetEuler = end.localEulerAngles;
			// localEulerAngles z lies in [0,360), so a gap over 180 means the short way crosses
			// zero. For start 350 and end 10, the target becomes 370 and the lerp passes through
			// 360. For start 10 and end 350, the target becomes -10.
			if ( Mathf.Abs(start.localEulerAngles.z - end.localEulerAngles.z) > 180f )
			{
				float n = targetEuler.z;
				float p = start.localEulerAngles.z > 180f ? 360f : -360f;
				targetEuler.z = n + p;
			}
			
			obj.localEulerAngles = Vector3.Lerp(start.localEulerAngles, targetEuler, curveProgress);

            yield return 1;
        }
    }

    public IEnumerator Color (Image image, UnityEngine.Color start, UnityEngine.Color end, float time, AnimationCurve curve = null)
    {
        float timer = 0;
        float progress = 0;

        while (progress < 1)
        {

            timer += Time.deltaTime;
            progress = Mathf.Clamp01(timer / time);

            float curveProgress = curve != null ? curve.Evaluate(progress) : progress;
            image.color = UnityEngine.Color.Lerp(start, end, curveProgress);

            yield return 1;
        }
    }

    public IEnumerator Alpha (CanvasGroup group, float start, float end, float time, AnimationCurve curve = null)
    {
        float timer = 0;
        float progress = 0;
        
        while (progress < 1)
        {
            
            timer += Time.deltaTime;
            progress = Mathf.Clamp01(timer / time);
            
            float curveProgress = curve != null ? curve.Evaluate(progress) : progress;
            group.alpha = Mathf.Lerp(start, end, curveProgress);
            
            yield return 1;
        }
    }

    public IEnumerator Scale (Transform obj, Vector3 start, Vector3 end, float time, AnimationCurve curve = null)
    {
        float timer = 0;
        float progress = 0;
        
        while (progress < 1)
        {
            
            timer += Time.deltaTime;
            progress = Mathf.Clamp01(timer / time);
            
            float curveProgress = curve != null ? curve.Evaluate(progress) : progress;
            obj.localScale = Vector3.Lerp(start, end, curveProgress);
            
            yield return 1;
        }
    }
}
