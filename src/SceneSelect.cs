/*
 * Loads the scene set in the inspector when this UI element is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneSelect : MonoBehaviour, IPointerClickHandler
{

    [SerializeField, SceneSelect]
    private string _scene;

    public void OnPointerClick(PointerEventData eventData)
    {
        AppController.Instance.LoadScene(_scene);
    }
}
