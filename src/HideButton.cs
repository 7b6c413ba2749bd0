/*
 * Lets the line recorder draw only while this element is held: pressing sets canDraw and releasing
 * clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HideButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	private LineRecorder _lineRecorder;
	
	public void OnPointerDown(PointerEventData eventData)
	{
		_lineRecorder.canDraw = true;
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		_lineRecorder.canDraw = false;
	}
}
