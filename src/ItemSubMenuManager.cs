using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cookie maker's item submenu; its buttons are switched off while drawing.
/// </summary>
public class ItemSubMenuManager : MonoBehaviour {
    public void SetButtonsEnabled(bool enabled) {
        foreach (var button in GetComponentsInChildren<Button>(true)) {
            button.interactable = enabled;
        }
    }
}
