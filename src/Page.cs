/*
 * Holds one page's ink parent and the sticker and brush transforms placed on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Page : MonoBehaviour
{
    #region Variables

	public Transform Inkparent;

	public List<Transform> Stickers = new List<Transform>();
	public List<Transform> Brushes = new List<Transform>();

    #endregion
}
