using UnityEngine;

/// <summary>
/// Fader for a CanvasGroup. SnowMaker only holds a reference to it and calls nothing on it.
/// </summary>
public class FadeCanvasGroup : MonoBehaviour
{
}
