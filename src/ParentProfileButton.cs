/*
 * Backs a profile button whose disabled state is animated. Awake finds the hinge and the button
 * and hides the add button. DisableProfile reveals the add button and, when disableAnimationTime
 * is positive, runs DisableAnimate, which scales the inner button toward disabledScale and blends
 * the overlay toward disabledOverlayColor over that time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ParentProfileButton : MonoBehaviour {
    public UIHinge Hinge { get; private set; }
    public Button ButtonProfile { get; private set; }

    [SerializeField] private Transform _innerButtonTransform;
    [SerializeField, Tooltip("The white overlay on the button")] private Image _overlayImage;
    public Button AddButton;

    [Tooltip("The time it takes to play the disable Animation")] 
    public float disableAnimationTime = 0.2f;
    [Tooltip("The scale the disabled state has")]
    public float disabledScale = 0.5f;
    [Tooltip("The color of the disabled overlay")]
    public Color disabledOverlayColor = Color.white;

    private void Awake() {
        Hinge = GetComponentInChildren<UIHinge>();
        ButtonProfile = GetComponent<Button>();
        ButtonProfile.onClick.AddListener(OnEditClick);
        AddButton.gameObject.SetActive(false);
        Debug.Log("IF ALEX SEES THIS, THAN THIS COMPONENT IS STILL IN USE");
    }

    /// <summary>
    /// Changes only the overlay's alpha and keeps its colour.
    /// </summary>
    public void ChangeOverlayAlpha(float a) {
        Color color = _overlayImage.color;
        color.a = a;
        _overlayImage.color = color;
    }
    
    public void DisableProfile() {
        AddButton.gameObject.SetActive(true);
        
        if (disableAnimationTime > 0f) {
            // Started by its method name; a zero or negative time skips the animation and leaves
            // scale and colour as they are.
            StartCoroutine("DisableAnimate");
        }
        // Each call adds another listener to the add button.
        AddButton.onClick.AddListener(OnAddClick);

    }

    private void OnEditClick() {
        
    }

    private void OnAddClick() {



    }

    /// <summary>
    /// Lerps from the look at its start, and progress is clamped so the last frame lands exactly on
    /// the targets: with a time of 0.2 and a frame of 0.25, progress 1.25 is cut to 1.
    /// </summary>
    private IEnumerator DisableAnimate() {
        float timer = 0f;
        float progress = 0f;
        Vector3 startScale = _innerButtonTransform.localScale;
        Color startColor = _overlayImage.color;
        while (timer < disableAnimationTime) {
            timer += Time.deltaTime;
            progress = timer / disableAnimationTime;
            if (progress > 1f) {
                progress = 1f;
            }

            _innerButtonTransform.localScale = Vector3.Lerp(startScale, Vector3.one*disabledScale, progress);
            _overlayImage.color = Color.Lerp(startColor, disabledOverlayColor, progress);

            yield return null;
        }
    }

}
