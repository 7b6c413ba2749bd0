/*
 * Passes its configured ButtonPhase to ButtonManager.SetButton on release. The empty pointer-down
 * handler is there because Unity only sends pointer-up to objects that handle pointer down too.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FaceMakerButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private ButtonManager ButtonManager;
    [SerializeField] private ButtonPhase ButtonPhase;
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ButtonManager.SetButton(ButtonPhase);
    }
}
