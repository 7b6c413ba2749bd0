/*
 * On pointer release, asks the page manager to turn by Direction pages.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NavigationButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	#region Variables

	public int Direction;

	[SerializeField] private PageManager _pageManager;

	#endregion

	#region Action methods

	/// <summary>
	/// Left empty, but Unity sends pointer-up only to objects that handle pointer-down.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_pageManager.ChangePage(Direction);
	}

	#endregion
}
