/*
 * Drives one profile tile. LinkController, called by its controller, reads the profile's looks and
 * saved info, fills the name, the chapter progress and the colours, creates an add button from a
 * prefab and wires both buttons. A locked profile (ProfileState 0 or less) shows the white overlay
 * and the add button, and an unlocked one shows the brush label. UpdateProfile re-reads the info
 * and redoes the lock-dependent parts, and PlayShowAnimation calls it before choosing the full or
 * half show trigger. Presses go back to the controller, either to show the profile or to edit its
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManageProfileButton : MonoBehaviour
{
    public int ProfileId;
    public Image BackgroundImage;
    public Image HeadImage;
    public Image BodyImage;
    public GameObject WhiteOverlay;
    public Button ProfileButton;
    public Animator ProfileAnimator;
    public Image Brush;
    public Text BrushName;
    public Text BrushProgress;

    private bool _unlocked;

    private ParentProfileController _parentProfileController;
    public GameObject AddButtonPrefab;
    private GameObject _addButtonObject;
    private GameObject _addButton;

    private ProfileLooks _graphicalInfo;
    private ProfileInfo _profileInfo;

    public void LinkController(ParentProfileController controller)
    {
        // ProfileId is 1-based: ProfileLookInfo is indexed at ProfileId - 1, while GetProfileInfo
        // takes the id itself.
        _parentProfileController = controller;
        //Get profile info.
        _graphicalInfo = AppController.Instance.Profiles.ProfileLookInfo[ProfileId - 1];
        _profileInfo = AppController.Instance.Profiles.GetProfileInfo(ProfileId);
        // Any state above zero counts as unlocked; this flag picks overlay or brush, and which
        // show trigger plays.
        _unlocked = _profileInfo.ProfileState>0;

        Brush.gameObject.SetActive(_unlocked);

        Brush.color = _graphicalInfo.BackgroundColor;
        BrushName.text = string.IsNullOrEmpty(_profileInfo.Name) 
            ? string.Empty 
            : _profileInfo.Name.ToUpper();

        BrushProgress.text = string.Format("CHAPTER {0}/7", _profileInfo.Progress);


        WhiteOverlay.SetActive(!_unlocked);

        // Each call adds another listener, so linking the same tile twice makes one press fire
        // twice.
        ProfileButton.onClick.AddListener(OnButtonPressed);

        //Instantiate prefab
        _addButton = Instantiate(AddButtonPrefab);
        // Passing false to SetParent keeps the prefab's local layout under this tile before the
        // fixed offset below is applied.
        var _addTransform = _addButton.transform as RectTransform;
        (_addTransform).SetParent(transform.transform, false);
        _addTransform.anchoredPosition = new Vector2(127f,-142f);
        _addButton.GetComponent<Button>().onClick.AddListener(OnProfileAdd);
        _addButton.SetActive(!_unlocked);

        BackgroundImage.color = _graphicalInfo.BackgroundColor;
        HeadImage.sprite = _graphicalInfo.Head;
        BodyImage.sprite = _graphicalInfo.Body;
    }

    public void PlayShowAnimation()
    {
        UpdateProfile();
        ProfileAnimator.SetTrigger(_unlocked ? "ShowFull" : "ShowHalf");
    }

    public void Hidebutton()
    {
        ProfileAnimator.SetTrigger("Hide");
    }


    private void OnProfileAdd()
    {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("NewProfile")
            .SetEventAction("AddProfile"));
        _parentProfileController.DoEditName(ProfileId);
    }

    public void UpdateProfile()
    {
        // Relies on LinkController having run, because it uses _addButton and _graphicalInfo set
        // there.
        _profileInfo = AppController.Instance.Profiles.GetProfileInfo(ProfileId);
        _unlocked = _profileInfo.ProfileState > 0;
        WhiteOverlay.SetActive(!_unlocked);

        var color = Color.white;
        // Alpha 0 hides the overlay on unlocked tiles and 0.4 tints locked ones; LinkController
        // only toggles the overlay, so its alpha is first set here.
        color.a = _unlocked ? .0f : .4f;
        WhiteOverlay.GetComponent<Image>().color = color;
        _addButton.SetActive(!_unlocked);
        Brush.gameObject.SetActive(_unlocked);
        Brush.color = _graphicalInfo.BackgroundColor;
        BrushName.text = string.IsNullOrEmpty(_profileInfo.Name)
            ? string.Empty
            : _profileInfo.Name.ToUpper();
        BrushProgress.text = string.Format("CHAPTER {0}/7", _profileInfo.Progress);
    }

    /// <summary>
    /// Unlocked tiles open the profile view; locked ones take the same route as the add button.
    /// </summary>
    private void OnButtonPressed()
    {
        if (_unlocked) {
            _parentProfileController.ShowProfile(ProfileId, ProfileButton.gameObject);
        } else {
            OnProfileAdd();
        }
    }
}
