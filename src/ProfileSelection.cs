/*
 * Drives one profile card. On start it takes its colour from the looks list and its name, chapter
 * and overlay from the profile store. Each frame it bobs and scales its scroll art by the card's
 * horizontal distance from the view centre. ResetInfo reloads the profile data and can be called
 * again after the profile changes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ProfileSelection : MonoBehaviour
{
    public int ProfileId;
    public RectTransform ScrollTransform;
    public Animator ButtonAnimator;
    public Image WhiteOverlayImage;
    public Button ProfileButton;
    public UIHinge Hinge;
    public CanvasGroup AlphaGroup;
    public Image BackgroundImage;
    public Image Brush;
    public Text PlayerName;
    public Text Chapter;

    ProfileInfo _profileInfo;
    ProfileLooks _profileLook;
    /// <summary>
    /// Scale used for cards outside the centre zone.
    /// </summary>
    Vector3 _minButtonScale = new Vector3(0.7f, 0.7f, 0.7f);
    private float _centerX;
    private float _scaleRange;
    private RectTransform _contentRectTransform;
    [SerializeField] private RectTransform _thisRectTransform;

    private void Start()
    {
        float scaleWidth = 1080 * Camera.main.aspect;
        _centerX = scaleWidth / 2;
        _scaleRange = scaleWidth / 5;
        _contentRectTransform = transform.parent as RectTransform;
        if (_thisRectTransform == null)
        {
            _thisRectTransform = transform as RectTransform;
        }
        // ProfileId is 1-based, hence the -1 when indexing the looks list.
        _profileLook = AppController.Instance.Profiles.ProfileLookInfo[ProfileId - 1];
        BackgroundImage.color = _profileLook.BackgroundColor;
        ResetInfo();
    }

    private void Update()
    {
        // The card's x relative to the content's parent, made of the content's scroll offset plus
        // the card's own slot.
        float pos = _contentRectTransform.anchoredPosition.x + _thisRectTransform.anchoredPosition.x;
        Vector2 scrollPos = ScrollTransform.anchoredPosition; 
        // Bobs by up to 70 units, with one full wave every 2π·200 ≈ 1257 units of scrolling.
        scrollPos.y = 70 * Mathf.Sin(pos / 200);
        ScrollTransform.anchoredPosition = scrollPos;

        if (pos > _centerX - _scaleRange && pos < _centerX + _scaleRange)
        {
            float diff = Mathf.Abs(_centerX - pos);
            // Full size at the centre, shrinking to 0.7 at the edge of the zone. For example, a
            // range of 384 and a card 192 off centre gives a scale of 0.85.
            ScrollTransform.localScale = Vector3.Lerp(Vector3.one, _minButtonScale, diff / _scaleRange);
        }
        else
        {
            ScrollTransform.localScale = _minButtonScale;
        }
    }

    public void ResetInfo()
    {
        _profileInfo = AppController.Instance.Profiles.GetProfileInfo(ProfileId);
        Brush.gameObject.SetActive(_profileInfo.ProfileState != ProfileInfo.ProfileStateType.NONE);
        SetButtonStates();

        // Name and chapter are written only for non-empty profiles, so other cards keep their
        // existing text.
        if(IsActiveProfile())
        {
            Brush.color = _profileLook.BackgroundColor;
            PlayerName.text = string.IsNullOrEmpty(_profileInfo.Name) ? string.Empty : _profileInfo.Name.ToUpper();
            Chapter.text = string.Format("CHAPTER {0}/7", _profileInfo.Progress);
        }
    }

    private void SetButtonStates()
    {
        Color overlayColor = WhiteOverlayImage.color;
        // Dims empty cards with 0.4 alpha only while some profile exists. When none exists, every
        // card shows undimmed.
        overlayColor.a = HasActiveProfile() && !IsActiveProfile() ? 0.4f : 0.0f;
        WhiteOverlayImage.color = overlayColor;
    }

    private bool HasActiveProfile()
    {
        return AppController.Instance.Profiles.AllProfiles.Any(t => t.ProfileState != ProfileInfo.ProfileStateType.NONE);
    }

    private bool IsActiveProfile()
    {
        return _profileInfo.ProfileState != ProfileInfo.ProfileStateType.NONE;
    }
}
