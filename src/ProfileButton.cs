/*
 * Exposes a profile button's RectTransform, child UIHinge and Button, all found in Awake, and lets
 * callers change only the alpha of its white overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileButton : MonoBehaviour
{
    [SerializeField, Tooltip("The white overlay on the button")] 
    private Image _overlayImage;

    public RectTransform ProfileTransform;

    public UIHinge Hinge { get; private set; }
    public Button ButtonProfile { get; private set; }

    
    
    private void Awake() {
        // Awake replaces any ProfileTransform set in the inspector with this object's own
        // transform.
        ProfileTransform = transform as RectTransform;
        Hinge = GetComponentInChildren<UIHinge>();
        ButtonProfile = GetComponent<Button>();
    }

    public void ChangeOverlayAlpha(float a) {
        Color color = _overlayImage.color;
        color.a = a;
        _overlayImage.color = color;
    }
    

}
