/*
 * Converts a physical drag distance in centimetres into the event system's pixel drag threshold
 * once, on wake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class DragThreshold : MonoBehaviour
{
    [Tooltip("The drag threshold in pixels based upon the target Resolution")]
    [SerializeField]
    private float _cmDragThreshold = 0.2f; //drag threshold in centimeters

    private void Awake()
    {
        // Dividing dpi by 2.54 gives pixels per centimetre. For example, 0.2 cm at 326 dpi is
        // 25.7, which rounds to 26 pixels.
        GetComponent<EventSystem>().pixelDragThreshold = Mathf.RoundToInt(_cmDragThreshold * (Screen.dpi / 2.54f));
    }
}
