/*
 * Shows a player's saved images of one GalleryType as a sliding carousel. Three card
 * RectTransforms are reused across the whole feed: card index % card count. Each move slides the
 * centre card out and a neighbour in between three slots, left, centre and right. Input is locked
 * for _moveTime while that happens. When the move ends, the next neighbour's image is loaded from
 * disk into the card that will show it. Init sizes the cards once and resets their positions on
 * every open. CloseGallery stops loading and frees the textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Gallery : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameObject _prevButton;
    [SerializeField] private GameObject _nextButton;
    [SerializeField] protected RectTransform[] _cards;
    [SerializeField] private Text _headerText;
    [SerializeField] private Animator[] _profileAnimators;
    [SerializeField, Space(10)] private RectTransform _shareButton;

    [Header("Values")]
    [SerializeField] private float _moveTime = 1f;
    [SerializeField] private AnimationCurve _speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    [SerializeField] private string[] _shareTexts =
    {
        "Here’s a little holiday cheer made with the Ixdaria’s #WishWriter #MacysBelieve",
        "Check out what we made with the Ixdaria’s #WishWriter #MacysBelieve #HappyHolidays",
        "Ho! ho! ho! This holiday cheer was created with the Ixdaria’s #WishWriter Download the app now to get on Santa’s nice list. #MacysBelieve #Macys"};

    /// <summary>
    /// Position in _filteredFeed of the centred image, which is also the index shared by ShareImage
    /// and the button checks.
    /// </summary>
    private GalleryType _currentGalleryType;
    private int _currentIndex;
    private Vector2 _frameSize;
    private List<ProfileFeed> _filteredFeed;
    protected Vector2 _cardSize = Vector2.zero;
    protected Vector2[] _cardPositions;
    protected RawImage[] _cardImages;
    private string[] _cardPath;
    private bool _isInteractable;
    /// <summary>
    /// Last move direction, 1 forward or -1 back. LoadNewImage reads it and sets it back to 0.
    /// </summary>
    private int _direction;
    private bool _isInitialized;

    private Vector3[] _cardSwipeStartPositions;
    private RectTransform[] _effectedSwipeCards;


    public void ShowGallery(int playerID, GalleryType type)
    {
        Init();
        
        _currentGalleryType = type;
        _currentIndex = 0;

        ApplyTitle();
       
        GetComponent<SimpleShowHide>().Show();
        foreach (var t in _profileAnimators)
        {
            t.SetBool("Showing", false);
        }

        // The feed is walked from its end, so the last entries of the profile feed come first in
        // the carousel.
        var profiles = AppController.Instance.Profiles.GetProfileInfo(playerID).Feed;
        _filteredFeed = new List<ProfileFeed>();
        
        for (int i = profiles.Count - 1; i >= 0; i--)
        {
            if (profiles[i].Type == _currentGalleryType)
                _filteredFeed.Add(profiles[i]);
        }
        profiles = null;
        
        _cardPath = new string[_filteredFeed.Count];

        for (int i = 0; i < _cardPath.Length; i++)
        {
            _cardPath[i] = "file:///" + _filteredFeed[i].ImageName;
        }

        // Loads up to three images ahead; LoadNewImage skips indices past the end of a shorter
        // feed.
        _cards[0].anchoredPosition = _cardPositions[1];

        LoadNewImage(0);
        LoadNewImage(1);
        LoadNewImage(2);

        CheckButtonState();
    }

    public void CloseGallery()
    {        
        StopAllCoroutines();
        GetComponent<SimpleShowHide>().Hide();
        foreach (var t in _profileAnimators)
        {
            t.SetBool("Showing", true);
        }
        
        // Frees the texture on every card. A card that never loaded an image has a null texture
        // here.
        for (var i = 0; i < _cards.Length; i++)
        {
            Destroy(_cardImages[i].texture);
        }
 
    }

    public void ShowNextCard()
    {
        if (!_isInteractable) return;

        _direction = 1;
        BeginMove();

        // Moving forward, the centre card slides left and the next card slides in from the right.
        // With 3 cards and _currentIndex 4, card 1 leaves and card 2 arrives.
        StartCoroutine(MoveCard(_cards[_currentIndex % _cards.Length], _cardPositions[1], _cardPositions[0]));
        StartCoroutine(MoveCard(_cards[(_currentIndex + 1) % _cards.Length], _cardPositions[2], _cardPositions[1]));

        _currentIndex++;
    }

    public void ShowPreviousCard()
    {
        if (!_isInteractable) return;

        _direction = -1;
        BeginMove();

        // Moving back is the mirror case: the previous card comes in from the left. The previous
        // button is hidden at index 0, so this is only reached with an index above zero.
        StartCoroutine(MoveCard(_cards[_currentIndex % _cards.Length], _cardPositions[1], _cardPositions[2]));
        StartCoroutine(MoveCard(_cards[(_currentIndex - 1) % _cards.Length], _cardPositions[0], _cardPositions[1]));

        _currentIndex--;
    }

    public void ShareImage()
    {
        // Logs a share event tagged with the gallery type, then shares the centred image with one
        // of _shareTexts picked at random. The share is anchored at the share button's position.
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("ViewWork")
            .SetEventAction("ShareWork")
            .SetEventLabel(_currentGalleryType.ToString()));
             Sharing.NativeShare(_shareTexts[Random.Range(0, _shareTexts.Length)], _filteredFeed[_currentIndex].ImageName,_shareButton.position);
    }

    protected virtual void Init()
    {
        if (!_isInitialized)
        {
            _isInitialized = true;
            GetFrameSize();
            SetCards();
        }
        SetCardPosition();

    }

    private void GetFrameSize()
    {
        // The height is fixed at 1080 units and the width follows the camera's aspect, so 16:9
        // gives 1920 by 1080.
        _frameSize = new Vector2(1080 * Camera.main.aspect, 1080);
    }

    protected virtual void SetCards()
    {
        // Cards are 280 units narrower than the frame and keep the camera's aspect: with a 1920
        // frame at 16:9, 1640 by about 922.5.
        _cardSize.x = _frameSize.x - 280;
        _cardSize.y = _cardSize.x / Camera.main.aspect;
        _cardImages = new RawImage[_cards.Length];

        for (var i = 0; i < _cards.Length; i++)
        {
            _cards[i].sizeDelta = (_cardSize);
            _cardImages[i] = _cards[i].GetComponent<RawImage>();
        }
    }

    private void SetCardPosition()
    {
        // Only three slots are filled, and cards 0 to 2 are set directly, so the gallery needs at
        // least three cards.
        _cardPositions = new Vector2[_cards.Length];

        _cardPositions[0] = new Vector2(-_frameSize.x, _cards[0].anchoredPosition.y);
        _cardPositions[1] = new Vector2(0, _cards[0].anchoredPosition.y);
        _cardPositions[2] = new Vector2(_frameSize.x, _cards[0].anchoredPosition.y);

        _cards[0].anchoredPosition = _cardPositions[1];
        // Cards 1 and 2 both wait in the right-hand slot until a move brings one into view.
        _cards[1].anchoredPosition = _cardPositions[2];
        _cards[2].anchoredPosition = _cardPositions[2];
    }

    private void CheckButtonState()
    {
        _isInteractable = true;
        // Next shows only when a later image exists and previous only past the first. Interaction
        // is re-enabled here.
        _nextButton.SetActive(_currentIndex < _cardPath.Length - 1);
        _prevButton.SetActive(_currentIndex > 0);
    }

    /// <summary>
    /// With the default -1, it preloads the neighbour beyond the card just moved to, in the last
    /// move's direction. With an explicit index, it loads that index if it is inside the feed.
    /// </summary>
    private void LoadNewImage(int index = -1)
    {
        if (index == -1)
        {
            if (_direction == -1)
            {
                if (_currentIndex - 1 >= 0)
                    StartCoroutine(LoadImage(_currentIndex - 1));
            }
            else if (_direction == 1)
            {
                if (_currentIndex + 1 <= _cardPath.Length - 1)
                {
                    StartCoroutine(LoadImage(_currentIndex + 1));
                }
            }
            _direction = 0;
        }
        else if (index < _cardPath.Length)
        {
            StartCoroutine(LoadImage(index));
        }
    }

    /// <summary>
    /// Locks input for exactly _moveTime, the same duration MoveCard runs. The buttons and the next
    /// preload wait until the slide has finished.
    /// </summary>
    protected virtual void BeginMove()
    {
        _isInteractable = false;
        StartCoroutine(EndMove());
    }

    private IEnumerator EndMove()
    {
        yield return new WaitForSeconds(_moveTime);
        CheckButtonState();
        LoadNewImage();
    }

    /// <summary>
    /// The timer can pass _moveTime on the last frame. Vector2.Lerp clamps its factor to 0 to 1, so
    /// the card never overshoots the curve's range.
    /// </summary>
    private IEnumerator MoveCard(RectTransform card, Vector2 startPosition, Vector2 endPosition)
    {       
        var timer = 0f;
        while (timer < _moveTime)
        {
            timer += Time.deltaTime;
            var t = _speedCurve.Evaluate(timer / _moveTime);
            card.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t);
            yield return 0;
        }
    }

    private IEnumerator LoadImage(int index)
    {
        // The card's old texture is destroyed first, because each load creates a new Texture2D for
        // the reused card.
        if (_cardImages[index % _cards.Length].texture != null)
        {
            Destroy(_cardImages[index % _cards.Length].texture);
        }

        WWW www = new WWW(_cardPath[index]);
        yield return www;
        // The 2 by 2 size is only a starting value; LoadImageIntoTexture resizes the texture to
        // the decoded image.
        Texture2D texture = new Texture2D(2, 2);
        www.LoadImageIntoTexture(texture);
        www.Dispose();
        _cardImages[index % _cards.Length].texture = texture;
    }

    /// <summary>
    /// None leaves the header as it is, and any value not listed throws.
    /// </summary>
    private void ApplyTitle()
    {
        if (_headerText == null)
            return;

        switch (_currentGalleryType)
        {
            case GalleryType.LetterWriter:
                _headerText.text = "Letter Writer";
                break;
            case GalleryType.SnowFlakeMaker:
                _headerText.text = "Snowflake Maker";
                break;
            case GalleryType.SnowManStacker:
                _headerText.text = "Snowman Stacker";
                break;
            case GalleryType.SledRacer:
                _headerText.text = "Sled Errands";
                break;
            case GalleryType.CookieMaker:
                _headerText.text = "Cookie Maker";
                break;
            case GalleryType.SnowmanStacker2:
                _headerText.text = "Snowman Stacker 2";
                break;
            case GalleryType.SledRacer2:
                _headerText.text = "Sled Errands 2";
                break;
            case GalleryType.TreeFinale:
                _headerText.text = "Tree Decorator";
                break;
            case GalleryType.GoodKidhandbook:
                _headerText.text = "Good Kid Activity Book";
                break;
            case GalleryType.FaceMaker:
                _headerText.text = "Face Decorator";
                break;
            case GalleryType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
