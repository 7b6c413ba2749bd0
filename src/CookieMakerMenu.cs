/*
 * Hides every Submenus entry, then shows the one passed in.
 */
using UnityEngine;

public class CookieMakerMenu : MonoBehaviour
{
	public GameObject[] Submenus;

	public void EnableSubmenu (GameObject submenu) {
		foreach(GameObject item in Submenus){
			item.SetActive(false);
		}
		submenu.SetActive(true);
	}
}
