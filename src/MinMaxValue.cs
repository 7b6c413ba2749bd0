using System;
using UnityEngine;

/// <summary>
/// A serialised range, e.g. FlakeMaker's spawn delay; RandomValue picks a value between Min and Max.
/// </summary>
[Serializable]
public class MinMaxValue
{
    public float Min;
    public float Max;

    public float RandomValue()
    {
        return UnityEngine.Random.Range(Min, Max);
    }
}
