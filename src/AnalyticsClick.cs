/*
 * Sends one analytics event per pointer click on this object, using the category, action and label
 * strings set in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnalyticsClick : MonoBehaviour, IPointerClickHandler 
{
    [SerializeField] private string _eventCategory;
    [SerializeField] private string _eventAction;
    [SerializeField] private string _eventLabel;

	public void OnPointerClick(PointerEventData eventData)
    {
        // Empty inspector fields are passed to the builder as they are.
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(_eventCategory)
            .SetEventAction(_eventAction)
            .SetEventLabel(_eventLabel));
    }
}
