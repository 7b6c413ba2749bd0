/*
 * Toggles the camera on _webcam when a press on this UI element is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Scripts.Device;

public class SwitchCamera : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
    private WebCamUI _webcam;

    public void OnPointerUp(PointerEventData eventData)
    {
        _webcam.SwitchCamera();
    }

    /// <summary>
    /// Unity sends pointer-up only to objects that handle pointer-down, so this empty handler is
    /// needed.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        
    }
}
