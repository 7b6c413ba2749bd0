/*
 * Swings a UI element around its z axis in response to scroll deltas and lets it settle back to 0
 * over time. Pushes beyond the angle limits are damped and then hard-clamped at a bounce margin.
 */
using UnityEngine;

public class UIHinge : MonoBehaviour
{
    /// <summary>
    /// Dead zone in degrees: any angle within ±0.05 snaps to 0.
    /// </summary>
    private const float AngleLerpWeight = 0.05f;
    [Range(-180, 0)] public float minAngle = -20;
    [Range(0, 180)]public float maxAngle = 20;
    [Tooltip("the speed of the hinge to go back to it's original position")]
    public float speed = 60;
    [Range(0,20)]public float bounceDistance = 10;
    private float _currentAngle;

    private RectTransform _rectTransform { get { return transform as RectTransform; } }

    private void Update()
    {
        LerpToZero();
    }

    private void LerpToZero()
    {
        if (_currentAngle < AngleLerpWeight && _currentAngle > -AngleLerpWeight)
        {
            _currentAngle = 0;
        }
        else if (_currentAngle > AngleLerpWeight)
        {
            // Decays by speed degrees per second without crossing zero. For example, speed 60 with
            // 0.02 s frames removes 1.2 degrees per frame.
            _currentAngle = Mathf.Max(_currentAngle - Time.deltaTime * speed, 0);
        }
        if (_currentAngle < -AngleLerpWeight)
        {
            _currentAngle = Mathf.Min(_currentAngle + Time.deltaTime * speed, 0);
        }
    }

    public void ChangeAcceleration(float acceleration, float time)
    {
        // The delta is capped at ±200 per call. For example, a delta of 30 with time 0.02 and
        // speed 60 gives 30 * 0.02 * 20 = 12 degrees.
        float modifiedAcceleration = acceleration > 0 ? Mathf.Min(acceleration, 200f) : Mathf.Max(acceleration, -200f);
        modifiedAcceleration *= time * (speed / 3);
        float targetPosition = _currentAngle + modifiedAcceleration;
        // Past a limit only a third of the push is applied, so the hinge resists going beyond it.
        if (targetPosition < minAngle)
        {
            //Bounce left
            _currentAngle += modifiedAcceleration / 3;
        }
        else if (targetPosition > maxAngle)
        {
            //Bounce right
            _currentAngle += modifiedAcceleration / 3;
        }
        else
        {
            _currentAngle = targetPosition;
        }

        // Hard stop at the bounce band, which is -30 to 30 degrees with the defaults.
        _currentAngle = Mathf.Clamp(_currentAngle, minAngle - bounceDistance, maxAngle + bounceDistance);
        Vector3 eulerAngles = new Vector3(0, 0, _currentAngle);
        // Rotation is only written here, so the decay from Update becomes visible on the next
        // call. ProfileListController makes that call every frame.
        _rectTransform.eulerAngles = eulerAngles;
    }

    private void OnDrawGizmos()
    {
        // Scene-view guide: green rays mark the limits and bounce limits, and a red ray marks the
        // current angle.
        Gizmos.color = Color.green;
        Vector2 minAngleVector = new Vector2(Mathf.Sin(Mathf.PI / 180 * minAngle), Mathf.Cos(Mathf.PI / 180 * minAngle));
        Gizmos.DrawRay(_rectTransform.position, minAngleVector * 50);
        Vector2 minAngleBounceVector = new Vector2(Mathf.Sin(Mathf.PI / 180 * (minAngle - bounceDistance)), Mathf.Cos(Mathf.PI / 180 * (minAngle - bounceDistance)));
        Gizmos.DrawRay(_rectTransform.position, minAngleBounceVector * 50);
        Vector2 maxAngleVector = new Vector2(Mathf.Sin(Mathf.PI / 180 * maxAngle), Mathf.Cos(Mathf.PI / 180 * maxAngle));
        Gizmos.DrawRay(_rectTransform.position, maxAngleVector * 50);
        Vector2 maxAngleBounceVector = new Vector2(Mathf.Sin(Mathf.PI / 180 * (maxAngle + bounceDistance)), Mathf.Cos(Mathf.PI / 180 * (maxAngle + bounceDistance)));
        Gizmos.DrawRay(_rectTransform.position, maxAngleBounceVector * 50);

        Gizmos.color = Color.red;
        Vector2 currentAngleVector = Vector2.up;
        if (_currentAngle != 0)
        {
            currentAngleVector = new Vector2(Mathf.Sin(Mathf.PI / 180 * -_currentAngle), Mathf.Cos(Mathf.PI / 180 * -_currentAngle));
        }
        Gizmos.DrawRay(_rectTransform.position, currentAngleVector * 30);
    }
}
