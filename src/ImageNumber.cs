/*
 * Shows an integer as a row of digit sprites laid out by the horizontal layout group, with an
 * optional icon after the last digit. Setting Value rebuilds the row: digits are split out most
 * significant first, and pooled Image children are reused or added. Each image gets its numeral
 * sprite at native size, and the object's x position is shifted by the total width to keep the
 * chosen alignment. Layout settings and the starting x are captured once, on the first change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HorizontalLayoutGroup))]
[RequireComponent(typeof(ContentSizeFitter))]
public class ImageNumber : MonoBehaviour
{
    /// <summary>
    /// Index i holds the sprite for digit i, so all ten entries must be set.
    /// </summary>
    public Sprite[] NumeralSprites = new Sprite[10];

	[Space(10)]
    [SerializeField] private Alignment _alignment = Alignment.Center;

	[Tooltip("If there should be an icon at the end of the number, apply it here")]
    [SerializeField] private Sprite _endIcon;
    
    private bool _didSetLayout;
    /// <summary>
    /// Pool of digit images; it only grows, and images not needed are hidden rather than removed.
    /// </summary>
    private List<Image> _storedImages = new List<Image>();
	
    public int Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            ChangeImages();
        }
    }

	public enum Alignment
	{
		Left,
		Center,
		Right
	}

	private GameObject _endIconObject;
	private RectTransform _rectTransform;
	private float _originalX;
	private int _value;
		
    public void ChangeNumber(int value)
    {
        Value = value;
    }
    
    private void ChangeImages()
    {
        // Must run before the alignment switch below, which needs _rectTransform and _originalX.
        if (!_didSetLayout)
        {
			SetLayout();
			_didSetLayout = true;
        }

        // Hide all images
        for (int i = 0; i < _storedImages.Count; i++)
        {
            _storedImages[i].gameObject.SetActive(false);
        }
        
        // Instantiate more UI.image if needed
        int length = GetLength(_value);
        // Images are added until the pool count equals length, e.g. a pool of 2 and a four-digit
        // value adds Number_3 and Number_4.
        if (_storedImages.Count < length)
        {
            // Instantiate more
            for (int i = 0; i < length; i++)
            {
                if (_storedImages.Count - 1 < i)
                {
                    var gameObject = new GameObject(string.Empty, new[] { typeof(Image) });
                    gameObject.transform.SetParent(transform, false);

					_storedImages.Add(gameObject.GetComponent<Image>());
					gameObject.name = string.Format("Number_{0}", _storedImages.Count);
                }
            }
        }
		
        int[] numberArray = IntToIntArray(_value);
		
        int totalWidth = 0;

        for (int i = 0; i < length; i++)
        {
            _storedImages[i].gameObject.SetActive(true);
            _storedImages[i].sprite = NumeralSprites[numberArray[i]];
            _storedImages[i].SetNativeSize();

			totalWidth += (int)_storedImages[i].sprite.rect.width;
        }

        // The icon is moved to last sibling on every change so digit images added later still sit
        // before it in the layout.
        if (_endIcon)
        {
            if (!_endIconObject)
            {
                _endIconObject = new GameObject("Icon", new[] { typeof(Image) });
                _endIconObject.GetComponent<Image>().sprite = _endIcon;
                _endIconObject.transform.SetParent(transform, false);
				_endIconObject.transform.SetAsLastSibling();
            }
            else
            {
                _endIconObject.transform.SetAsLastSibling();
            }

			totalWidth += (int)_endIcon.rect.width;
        }

        // Left and Right move the object by half the total width from its starting x, e.g. three
        // 40 px digits give 120, so Left sets x to originalX + 60 and Right to originalX - 60;
        // Center restores the starting x.
        switch (_alignment)
        {
            case Alignment.Center:
                _rectTransform.anchoredPosition = new Vector2(_originalX, _rectTransform.anchoredPosition.y);
                break;
				
            case Alignment.Left:
				_rectTransform.anchoredPosition = new Vector2(totalWidth * 0.5f + _originalX, _rectTransform.anchoredPosition.y);        
                break;

			case Alignment.Right:
				_rectTransform.anchoredPosition = new Vector2(-totalWidth * 0.5f + _originalX, _rectTransform.anchoredPosition.y);
				break;

			default:
				((RectTransform)transform).anchoredPosition = new Vector2(_originalX, _rectTransform.anchoredPosition.y);
				break;
        }
    }
    
    private void SetLayout()
    {
        // Save original x position
		_rectTransform = (RectTransform)transform;
		_originalX = _rectTransform.anchoredPosition.x;

		var h = GetComponent<HorizontalLayoutGroup>();
        h.childAlignment = TextAnchor.MiddleCenter;
        h.childForceExpandHeight = false;
        h.childForceExpandWidth = false;

        var c = GetComponent<ContentSizeFitter>();
        c.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        c.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
    }

    /// <summary>
    /// Counts digits of the absolute value by dividing by ten until below 1, e.g. 305 gives 30,
    /// then 3, then 0, so length 3; 0 gives 1.
    /// </summary>
    private int GetLength(int value)
    {
        value = Mathf.Abs(value);

        int length = 1;
        while ((value /= 10) >= 1)
        {
            length++;
        }

        return length;
    }

    /// <summary>
    /// Peels off digits least significant first, then reverses, so 305 becomes {3, 0, 5}; zero
    /// returns a single 0 because the loop would add nothing.
    /// </summary>
    private int[] IntToIntArray(int num)
    {
        if (num == 0)
        {
            return new int[1];
        }

        var temp = new List<int>();
        for (; num != 0; num /= 10)
        {
            temp.Add(num % 10);
        }

        int[] result = temp.ToArray();

        Array.Reverse(result);

        return result;
    }
}
