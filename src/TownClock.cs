/*
 * Sets both hands once at Start from local time: 30 degrees clockwise per hour, 6 per minute, both
 * at 90 degrees at twelve.
 */
using System;
using UnityEngine;

public class TownClock : MonoBehaviour
{
    public Transform hours, minutes;

    private const float hoursToDegrees = 360f / 12f, minutesToDegrees = 6f;

    // Use this for initialization
    void Start()
    {
        TimeSpan timespan = DateTime.Now.TimeOfDay;
        hours.localRotation = Quaternion.Euler(0f, 0f, (float)timespan.TotalHours * -hoursToDegrees + 90f);
        minutes.localRotation = Quaternion.Euler(0f, 0f, (float)timespan.TotalMinutes * -minutesToDegrees + 90f);
    }
}
