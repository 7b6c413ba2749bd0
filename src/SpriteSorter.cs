/*
 * Gives its own renderer the bare order, then sets each renderer found on itself and its children
 * to offset + order + index. That search includes this object, so offset 5 and order 10 give 15,
 * 16, 17.
 */
using UnityEngine;

public class SpriteSorter : MonoBehaviour
{
	public int sortingOrderOffset;

	private int sortingOrder;

	public void SetSortingOrder(int order)
	{
		sortingOrder = sortingOrderOffset + order;

		var mainRenderer = GetComponent<Renderer>();

		mainRenderer.sortingOrder = order;

		var allSubRenderers = GetComponentsInChildren<Renderer>();

		for (var i = 0; i < allSubRenderers.Length; ++i)
		{
			allSubRenderers[i].sortingOrder = sortingOrder + i;
		}
	}
}
