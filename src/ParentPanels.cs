/*
 * Keeps at most one panel showing by driving the "Showing" bool on each panel's Animator, with
 * _activeObject remembering the panel that Show last opened.
 */
using UnityEngine;

public class ParentPanels : MonoBehaviour
{

    public GameObject GrownUpPanel;
    public GameObject ProfileManagerPanel;

    private GameObject _activeObject;

    void Start()
    {

    }

    public void Hide(GameObject panel)
    {
        // Hiding either top-level panel closes the tracked panel if there is one, otherwise the
        // given panel; any other argument only closes the tracked panel, never the argument
        // itself.
        if (panel == GrownUpPanel || panel == ProfileManagerPanel)
        {
            if (!_activeObject)
            {
                panel.GetComponent<Animator>().SetBool("Showing", false);
            }
            else
            {
                _activeObject.GetComponent<Animator>().SetBool("Showing", false);
                _activeObject = null;
            }
        }
        else
        {
            if (_activeObject != null)
            {
                _activeObject.GetComponent<Animator>().SetBool("Showing", false);
                _activeObject = null;
            }
        }
    }

    public void Show(GameObject panel)
    {
        // Closing the previous panel first leaves only the new one showing; showing the same panel
        // again sets false, then true, within one call.
        if (_activeObject != null)
        {
            _activeObject.GetComponent<Animator>().SetBool("Showing", false);
            _activeObject = null;
        }

        _activeObject = panel;
        _activeObject.GetComponent<Animator>().SetBool("Showing", true);
    }

}
