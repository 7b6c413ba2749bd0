/*
 * Shows one gallery badge as a button that can be clicked only once the current profile owns that
 * badge. For an owned badge, Start checks whether the profile feed has any entry of the same
 * gallery type. If the badge's seen state is 1 or less, Start also turns on a shine effect. A
 * second later the state is set to 2 and the profile saved, so the shine shows on that visit only.
 * Clicking opens the gallery through the controller and hides the shine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class Badge : MonoBehaviour
{
	#region Variables

	public GalleryType Gallery;

	[SerializeField] private GalleryController _galleryController;

    [SerializeField] private GameObject _shineAnimation;

    private Button _button;

    private bool hasFeed;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        _shineAnimation.SetActive(false);

        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClick);
    }

    private void Start()
    {
        // A badge the profile does not own stays disabled, and the feed and shine checks below are
        // skipped.
        _button.interactable = AppController.Instance.Profiles.HasBadge(Gallery);

        if (_button.interactable == false)
        {
            return;
        }

        List<ProfileFeed> feed = AppController.Instance.Profiles.GetCurrentProfile().Feed;

        for (int i = 0; i < feed.Count; i++)
        {
            if (feed[i].Type == Gallery)
            {
                hasFeed = true;
                break;
            }
        }

        // SeenBadgeState is read at the position Gallery has in the profile's Badges list, so this
        // relies on the two lists sharing positions.
        int badgeseen = AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState[AppController.Instance.Profiles.GetCurrentProfile().Badges.IndexOf(Gallery)];
        if (badgeseen <= 1)
            _shineAnimation.SetActive(true);

        // Invoke finds SetBadgeState by name, so a rename must update this string; the one-second
        // delay lets the shine start before the badge is marked seen.
        Invoke("SetBadgeState", 1f);
    }

    private void SetBadgeState()
    {
        AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState[AppController.Instance.Profiles.GetCurrentProfile().Badges.IndexOf(Gallery)] = 2;
        AppController.Instance.Profiles.SaveProfile();
    }

    #endregion

    #region Instance methods

    private void OnButtonClick()
    {
        // The handbook gallery opens for any owner of its badge; every other gallery also needs at
        // least one matching feed entry found in Start.
        if (Gallery == GalleryType.GoodKidhandbook)
        {
            if (AppController.Instance.Profiles.HasBadge(Gallery))
            {
                _galleryController.ShowGallery(Gallery);
            }
        }
        else if (hasFeed)
        {
            _galleryController.ShowGallery(Gallery);
        }

        _shineAnimation.SetActive(false);
    }
    
    #endregion
}
