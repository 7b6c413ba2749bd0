using UnityEngine;

/// <summary>
/// Used to quit the application when Escape (the back key) is pressed
/// </summary>
public class QuitOnEscape : MonoBehaviour
{
    private void Update()
    {
        // On Android the back key arrives as KeyCode.Escape.
        if (Input.GetKeyDown (KeyCode.Escape))
        {
            Application.Quit ();
        }
    }
}
