/*
 * Shows one completed activity from a profile's feed as a badge. SetBadge stores the gallery and
 * the profile id, writes the completion date, and SetType maps the feed's GalleryType to a sprite
 * and a header. Clicking the badge logs an analytics event and opens that profile's gallery for
 * the type, unless the type is None. Awake wires the click on the Button found on the badge image,
 * so that Button has to exist there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ParentBadge : MonoBehaviour
{
    public Text HeaderText;
    public Text DateText;
    public Image BadgeImage;
    private RectTransform _badgeTransform;
    private Button _button;
    private Gallery _gallery;
    private int _profileId;

    /// <summary>
    /// None means there is no gallery to open, so clicks do nothing.
    /// </summary>
    private GalleryType _type = GalleryType.None;

    [Space(10)]
    public Sprite LetterWriter;
    public Sprite SnowFlakeMaker;
    public Sprite SnowManStacker;
    public Sprite SledRacer;
    public Sprite CookieMaker;
    public Sprite SnowmanStacker2;
    public Sprite SledRacer2;
    public Sprite TreeFinale;
    public Sprite GoodKidhandbook;
    public Sprite FaceMaker;

	// Use this for initialization
	private void Awake ()
	{
	    _badgeTransform = BadgeImage.transform as RectTransform;
        // The Button sits on the badge image's object, not on this one.
        _button = _badgeTransform.GetComponent<Button>();
	    _button.onClick.AddListener(BadgeClick);
	}

    /// <summary>
    /// id is the profile the gallery opens for; feed.Type decides the artwork and what a click
    /// does.
    /// </summary>
    public void SetBadge(ProfileFeed feed, PanelAnimationController animationController, Gallery gallery, int id)
    {
        _gallery = gallery;
        _profileId = id;
        DateText.text = feed.CompleteDate;
        SetType(feed.Type);

    }

    private void BadgeClick()
    {
        if (_type != GalleryType.None) {
            AppController.Instance.Analytics.LogEvent(new EventHitBuilder().SetEventCategory("ViewProfile")
                .SetEventAction("ViewWork"));
            _gallery.ShowGallery(_profileId, _type);
        }
    }

    /// <summary>
    /// Each listed type sets its own sprite and display title; a value outside the listed members
    /// throws ArgumentOutOfRangeException after _type has already been stored.
    /// </summary>
    private void SetType(GalleryType type)
    {
        _type = type;
        switch (type) {
            case GalleryType.LetterWriter:
                BadgeImage.sprite = LetterWriter;
                HeaderText.text = "Letter Writer";
                break;
            case GalleryType.SnowFlakeMaker:
                BadgeImage.sprite = SnowFlakeMaker;
                HeaderText.text = "Snowflake Maker";
                break;
            case GalleryType.SnowManStacker:
                BadgeImage.sprite = SnowManStacker;
                HeaderText.text = "Snowman Stacker";
                break;
            case GalleryType.SledRacer:
                BadgeImage.sprite = SledRacer;
                HeaderText.text = "Sled Errands";
                break;
            case GalleryType.CookieMaker:
                BadgeImage.sprite = CookieMaker;
                HeaderText.text = "Cookie Maker";
                break;
            case GalleryType.SnowmanStacker2:
                BadgeImage.sprite = SnowmanStacker2;
                HeaderText.text = "Snowman Stacker 2";
                break;
            case GalleryType.SledRacer2:
                BadgeImage.sprite = SledRacer2;
                HeaderText.text = "Sled Errands 2";
                break;
            case GalleryType.TreeFinale:
                BadgeImage.sprite = TreeFinale;
                HeaderText.text = "Tree Decorator";
                break;
            case GalleryType.GoodKidhandbook:
                BadgeImage.sprite = GoodKidhandbook;
                HeaderText.text = "Good Kid Activity Book";
                break;
            case GalleryType.FaceMaker:
                BadgeImage.sprite = FaceMaker;
                HeaderText.text = "Face Decorator";
                break;
            // None changes nothing, so the sprite and header keep whatever they already showed.
            case GalleryType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }
    }
}
