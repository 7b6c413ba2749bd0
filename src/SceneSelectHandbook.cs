/*
 * On click, saves the current page through the page manager, then asks AppController to load the
 * scene chosen in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneSelectHandbook : MonoBehaviour, IPointerClickHandler
{
    #region Variables
    
    [SerializeField, SceneSelect] private string _scene; // The scene to load
	[SerializeField] private PageManager _pageManager;

    #endregion

	#region IPointerClickHandler

    public void OnPointerClick(PointerEventData eventData)
    {
        _pageManager.SavePage();
        AppController.Instance.LoadScene(_scene);
    }

	#endregion
}
