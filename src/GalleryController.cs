/*
 * Opens a gallery for the selected profile's work and forwards share requests to it. LetterWriter
 * work goes to LetterGallery; every other type goes to the general Gallery. The chosen type is
 * kept in _type so ShareArtwork reaches the same gallery that was opened. The pinboard animator's
 * "Showing" flag is cleared when a gallery opens and set again by ShowPinboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GalleryController : MonoBehaviour {
    //references
    public Animator PinboardAnimator;
    CanvasGroup _badgesCanvasGroup;
    CanvasGroup _galleryCanvasGroup;

    //values
    List<ProfileFeed> filteredFeed;

    //Texts
    public Text ProfileNameText;
    public Text GalleryText;

    [SerializeField] private Gallery _gallery;
    [SerializeField] private LetterGallery _letterGallery;

    private HorizontalLayoutGroup _layoutGroup;

    private Coroutine _loadingImage;
    private GalleryType _type;

    void Start()
    {
       
        // An empty or null profile name falls back to a fixed label.
        string profileName = AppController.Instance.Profiles.GetCurrentProfile().Name;        
        ProfileNameText.text = string.IsNullOrEmpty(profileName) ? "Your Badges" : profileName;
    }

    public void ShowPinboard()
    {
        // Any image-loading coroutine held in _loadingImage is stopped before the pinboard
        // returns.
        if (_loadingImage != null)
        {
            StopCoroutine(_loadingImage);
            _loadingImage = null;
        }
        PinboardAnimator.SetBool("Showing", true);
    }

	public void ShowGallery(GalleryType type)
    {
        _type = type;
        if (type == GalleryType.LetterWriter)
        {
            _letterGallery.gameObject.SetActive(true);
            _letterGallery.ShowGallery(AppController.Instance.Profiles.CurrentSelectedProfileID, type);
        }
        else
        {
            _gallery.gameObject.SetActive(true);
            _gallery.ShowGallery(AppController.Instance.Profiles.CurrentSelectedProfileID, type);
            // The title is set only on the general gallery path, because that path is the only one
            // that calls ApplyTitle.
            ApplyTitle();
        }

        PinboardAnimator.SetBool("Showing", false);
    }

    public void ShareArtwork()
    {
       // Routes by the type stored in ShowGallery, so sharing before any gallery has opened uses
       // the default _type.
       if(_type == GalleryType.LetterWriter)
           _letterGallery.ShareImage();
        else
        {
            _gallery.ShareImage();
        }
    }

    /// <summary>
    /// Uses the same type-to-title mapping as Gallery, but writes it to this controller's
    /// GalleryText. None leaves the text unchanged, and any other value throws.
    /// </summary>
    private void ApplyTitle()
    {
        if (GalleryText == null)
            return;

        switch (_type)
        {
            case GalleryType.LetterWriter:
                GalleryText.text = "Letter Writer";
                break;
            case GalleryType.SnowFlakeMaker:
                GalleryText.text = "Snowflake Maker";
                break;
            case GalleryType.SnowManStacker:
                GalleryText.text = "Snowman Stacker";
                break;
            case GalleryType.SledRacer:
                GalleryText.text = "Sled Errands";
                break;
            case GalleryType.CookieMaker:
                GalleryText.text = "Cookie Maker";
                break;
            case GalleryType.SnowmanStacker2:
                GalleryText.text = "Snowman Stacker 2";
                break;
            case GalleryType.SledRacer2:
                GalleryText.text = "Sled Errands 2";
                break;
            case GalleryType.TreeFinale:
                GalleryText.text = "Tree Decorator";
                break;
            case GalleryType.GoodKidhandbook:
                GalleryText.text = "Good Kid Activity Book";
                break;
            case GalleryType.FaceMaker:
                GalleryText.text = "Face Decorator";
                break;
            case GalleryType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
