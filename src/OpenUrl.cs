/*
 * Opens UrlToOpen through Application.OpenURL when the object is clicked, and does nothing while
 * the field is null or empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenUrl : MonoBehaviour, IPointerClickHandler
{
    public string UrlToOpen;
    public void OnPointerClick(PointerEventData eventData)
    {

        if (!string.IsNullOrEmpty(UrlToOpen)) {
            Application.OpenURL(UrlToOpen);
        }
       
    }
}
