/*
 * A Button that reloads the WriteSantaLetter scene by name after the normal release handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RestartButton : Button {
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        Application.LoadLevel("WriteSantaLetter");
    }
}
