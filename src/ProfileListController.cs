/*
 * Runs the profile selection screen: a horizontally snapping row of profile cards, plus buttons on
 * empty profiles, and one play button that follows the centred card. Start builds the buttons,
 * then either plays a first-visit opening slide or jumps straight to the last played profile,
 * depending on the static SelectedProfile. The snapper reports the centred index through
 * OnSnapPositionChanged, and taps go through ProfileButtonClick. Each frame the content's movement
 * is fed to every card's hinge. PlayGame stores the chosen id, switches profile and loads the next
 * scene.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProfileListController : MonoBehaviour
{
    [Tooltip("Prefab that contains a layoutgroup")]
    public GameObject profileColumnHolderPrefab;
    [Tooltip("Prefab of the playButton")]
    public GameObject playButtonPrefab;
    [Tooltip("Prefab of the playButton")]
    public GameObject PlusButtonPrefab;
    [Tooltip("The transformRect that will be the parent of the buttons")]
    public RectTransform ContentRect;
    [SerializeField] private ProfileSelection[] _profileSelections;
    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private GameObject _extraSpaceObject;
    [SerializeField] private ParallaxScroller _parallaxScroller;
    [SerializeField] private Animator _toParentButtonAnimator;
    [SerializeField] private Image _logo;
    [SerializeField] private GameObject _parentButtonHolder;
    [SerializeField] private SimpleShowHide _uiButtonHolder;
    /// <summary>
    /// Holds the 1-based id of the profile to play, or -1 before one is chosen, which triggers the
    /// opening animation. Because it is static it survives scene loads, so coming back starts on
    /// the last played profile.
    /// </summary>
    public static int SelectedProfile = -1;
    /// <summary>
    /// The 0-based index the play button was last placed for. SnapPlayButton does nothing while it
    /// equals the current index.
    /// </summary>
    private int _lastSelectedProfile = -1;
    private bool _locked = true;
    /// <summary>
    /// Sized for five profiles. SetButtonStates fills one slot per _profileSelections entry, while
    /// UpdatePlusButtons walks all five.
    /// </summary>
    private GameObject[] _plusButtons = new GameObject[5];

    private float _lastPosition;
    private float _scrollAcceleration;

    private float _centerX;
    private float _scaleRange;
    /// <summary>
    /// The 0-based index of the centred card, updated by OnSnapPositionChanged.
    /// </summary>
    private int _currentSelectedProfile;
    private RectTransform _playButton;
    private HorizontalScrollSnap _snapper;

    private void Awake()
    {
        _snapper = GetComponent<HorizontalScrollSnap>();
        SetScrollPadding();
    }

    private void Start()
    {
        // CreatePlayButton must run before the default path, which moves the play button.
        SetButtonStates();
        CreatePlayButton();
        if (SelectedProfile == -1)
        {
            ShowOpeningAnimation();
            _locked = false;
        }
        else
        {
            ShowDefaultAnimation();
        }
        // Read after the opening coroutine has already jumped the content to its start position,
        // so the first scroll delta is not one huge jump.
        _lastPosition = ContentRect.anchoredPosition.x;
    }

    private void Update()
    {
        ApplyAccelerationOnButtons();
    }

    public void OnSnapPositionChanged(int value)
    {
        _currentSelectedProfile = value;
        SnapPlayButton();
    }

    public void Lock(bool isLocking)
    {
        _locked = isLocking;
        _scrollRect.enabled = !_locked;
        _snapper.enabled = !_locked;
        for (int i = 0; i < _profileSelections.Length; i++)
        {
            _profileSelections[i].ProfileButton.interactable = !_locked;
        }
    }

    /// <summary>
    /// id is a 0-based index. Tapping an off-centre card only snaps to it, and tapping the centred
    /// card starts the game. Plus buttons route here as well.
    /// </summary>
    public void ProfileButtonClick(int id)
    {
        if (id != _currentSelectedProfile)
        {
            _snapper.ForceSnapToId(id);
        }
        else
        {
            _currentSelectedProfile = id;
            PlayGame();
        }
    }

    /// <summary>
    /// Takes a 1-based profile id and turns it into an array index.
    /// </summary>
    public void ResetButtonInfo(int id)
    {
        id--;
        UpdatePlusButtons();
        _profileSelections[id].ResetInfo();
    }

    private void UpdatePlusButtons()
    {
        for (int i = 0; i < _plusButtons.Length; i++)
        {
            _plusButtons[i].SetActive(AppController.Instance.Profiles.AllProfiles[i].ProfileState == ProfileInfo.ProfileStateType.NONE);
        }
    }

    private void SetButtonStates()
    {
        for (int i = 0; i < _profileSelections.Length; i++)
        {
            GameObject plusButton = Instantiate(PlusButtonPrefab);
            RectTransform plusRect = plusButton.transform as RectTransform;
            plusRect.SetParent(_profileSelections[i].ProfileButton.transform, false);
            plusRect.anchoredPosition = new Vector2(276, -289);
            // Copies i so each listener keeps its own index. Capturing the for-loop variable
            // directly would give every lambda the final value.
            int id = i;
            plusRect.GetComponent<Button>().onClick.AddListener(() => ProfileButtonClick(id));
            _plusButtons[i] = plusButton;
            plusButton.SetActive(AppController.Instance.Profiles.AllProfiles[i].ProfileState == ProfileInfo.ProfileStateType.NONE);
        }

        // With no profile created yet, every plus button stays hidden.
        if(!HasActiveProfile())
        {
            for (int i = 0; i < _plusButtons.Length; i++)
            {
                _plusButtons[i].SetActive(false);
            }
        }
    }

    private bool HasActiveProfile()
    {
        return AppController.Instance.Profiles.AllProfiles.Any(t => t.ProfileState != ProfileInfo.ProfileStateType.NONE);
    }

    private void ShowDefaultAnimation()
    {
        DestroyExtraSpace();
        _snapper.enabled = true;
        _scrollRect.enabled = true;
        _uiButtonHolder.Show();
        StartOnSelectedButton();
        SnapPlayButton();
    }

    private void ShowOpeningAnimation()
    {
        Lock(true);
        SelectedProfile = 1;
        _parentButtonHolder.SetActive(false);
        StartCoroutine(RunOpeningAnimation());
    }

    private void StartOnSelectedButton()
    {
        Vector2 pos = ContentRect.anchoredPosition;
        _currentSelectedProfile = SelectedProfile - 1;
        // The arithmetic cancels out to x = -index * 500, one 500-unit step per profile. For
        // example, SelectedProfile 3 gives index 2 and x -1000.
        float targetPos = -(_currentSelectedProfile * 500 + _centerX);
        pos.x = targetPos + _centerX;
        ContentRect.anchoredPosition = pos;
    }

    private void CreatePlayButton()
    {
        _playButton = Instantiate(playButtonPrefab).transform as RectTransform;
        _playButton.anchoredPosition = new Vector2(-50, 50);
        _playButton.GetComponentInChildren<Button>().onClick.AddListener(PlayGame);
        SnapPlayButton();
    }

    private void SnapPlayButton()
    {
        // When some profile is in use, the button appears only on non-empty profiles and is scaled
        // to zero on empty ones. When none is in use, it follows whichever card is centred. In
        // both cases the index must be below 5 and differ from the last one placed.
        bool hasActiveProfile = HasActiveProfile();
        if (hasActiveProfile)
        {
            if (_currentSelectedProfile != _lastSelectedProfile && _currentSelectedProfile < 5)
            {
                if (AppController.Instance.Profiles.GetProfileInfo(_currentSelectedProfile + 1).ProfileState != ProfileInfo.ProfileStateType.NONE)
                {
                    AttachButton();
                }
                else
                {
                    _playButton.localScale = Vector3.zero;
                    _lastSelectedProfile = _currentSelectedProfile;
                }
            }
        }
        else if(_currentSelectedProfile != _lastSelectedProfile && _currentSelectedProfile < 5)
        {
            AttachButton();
        }
    }

    private void AttachButton()
    {
        // Passing worldPositionStays as false keeps the local values set below. Together they pin
        // the button to the scroll's bottom-right corner, 60 units in on each axis.
        _playButton.SetParent(_profileSelections[_currentSelectedProfile].ScrollTransform, false);
        _playButton.anchorMax = new Vector2(1, 0);
        _playButton.anchorMin = new Vector2(1, 0);
        _playButton.pivot = new Vector2(0.5f, 0.5f);
        _playButton.anchoredPosition = new Vector2(-60, 60);
        StartCoroutine(ScalePlayButton());
        _lastSelectedProfile = _currentSelectedProfile;
    }

    private void PlayGame()
    {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder().SetEventCategory("HomeLP").SetEventAction("Start"));
        // Turns the 0-based index into the 1-based id that the profile store uses, and keeps it in
        // the static for the next visit.
        SelectedProfile = _currentSelectedProfile + 1;
        AppController.Instance.Profiles.UseProfile(SelectedProfile);
        // Profiles marked PLAYED go to the town map, and any other state starts the intro scene.
        AppController.Instance.LoadScene(AppController.Instance.Profiles.GetCurrentProfile().ProfileState == ProfileInfo.ProfileStateType.PLAYED ? "TownMap" : "Anim_UnlockWishWriter_Intro");
    }

    private void ApplyAccelerationOnButtons()
    {
        float pos = ContentRect.anchoredPosition.x;
        // A per-frame position delta, not a rate; the hinges receive the frame time separately.
        _scrollAcceleration = pos - _lastPosition;
        _lastPosition = pos;

        for (int i = 0; i < _profileSelections.Length; i++)
        {
            _profileSelections[i].Hinge.ChangeAcceleration(_scrollAcceleration, Time.deltaTime);
        }
    }

    private void SetScrollPadding()
    {
        // Width of a view 1080 units high at the camera's aspect. For example, 16:9 gives a width
        // of 1920, a centre of 960, a scale range of 384 and side padding of 760.
        float scaleWidth = 1080 * Camera.main.aspect;
        _centerX = scaleWidth / 2;
        _scaleRange = scaleWidth / 5;

        LayoutGroup content = ContentRect.GetComponent<LayoutGroup>();
        RectOffset padding = content.padding;
        padding.left = (int)_centerX - 200;
        padding.right = (int)_centerX - 200;
        content.padding = padding;
    }

    private IEnumerator ScalePlayButton()
    {
        // Mathf.Lerp clamps, so even the frame that overshoots ends at scale 1.
        float time = 0.2f;
        float timer = 0;
        float progress = 0;

        while (progress < 1)
        {
            timer += Time.deltaTime;
            progress = timer / time;
            _playButton.localScale = Vector3.one * Mathf.Lerp(0f, 1f, progress);
            yield return null;
        }
    }
    
    private IEnumerator RunOpeningAnimation()
    {
        _snapper.enabled = false;
        _scrollRect.enabled = false;
        Color color = Color.white;
        color.a = 0;
        _logo.color = color;
        Vector2 pos = ContentRect.anchoredPosition;
        // Starts the row scrolled 4148.4 units left, then slides it right until x reaches 0. At
        // 800 units per second (2000 in the editor) that takes about 5.2 s (2.1 s).
        pos.x = -4148.4f;
        ContentRect.anchoredPosition = pos;
        yield return new WaitForSeconds(0.5f);
        while(ContentRect.anchoredPosition.x < 0)
        {
            pos = ContentRect.anchoredPosition;
            pos.x = pos.x + Time.deltaTime * (Application.isEditor ? 2000 : 800);
            ContentRect.anchoredPosition = pos;
            yield return null;
        }
        // Unlocks only after the slide, so input cannot fight it. The logo then fades in over one
        // second.
        DestroyExtraSpace();
        Lock(false);
        _parentButtonHolder.SetActive(true);
        _toParentButtonAnimator.SetBool("Showing", true);
        float timer = 0;
        _uiButtonHolder.Show();
        while (timer < 1)
        {
            timer += Time.deltaTime;
            color.a = timer;
            _logo.color = color;
            yield return null;
        }
    }

    private void DestroyExtraSpace()
    {
        // Runs once per scene load, from either the default path or the end of the opening
        // animation.
        Destroy(_extraSpaceObject);
        _parallaxScroller.RemoveSpace(2150);
        _parallaxScroller.LockAtHalf();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Vector3 pos = Vector3.zero;
        // _centerX and _scaleRange are only set in Awake, so before play starts the box has zero
        // width at x 0.
        float inScale = GetComponentInParent<Canvas>().GetComponent<RectTransform>().localScale.y;
        pos.y = 540 * inScale;
        pos.x = _centerX * inScale;
        Gizmos.DrawWireCube(pos, new Vector3(_scaleRange, 1080 * inScale, 0));
    }
}
