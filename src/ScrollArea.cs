/*
 * Moves a content rect vertically to follow a scrollbar, mapping value 1 to the top bound and 0 to
 * the bottom, with both bounds fixed in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollArea : MonoBehaviour {

	[SerializeField]
	private RectTransform _content;
	[SerializeField]
	private Scrollbar _scrollbar;
	[SerializeField]
	private RectTransform _canvas;

	[SerializeField]
	private Vector3 _offset;

	private Vector3 _minPosition;
	private Vector3 _maxPosition;

	// Use this for initialization
	void Start () {
		// Example: with a canvas height of 1080, a content height of 3000 and a zero offset, min y
		// is 540 and max y is 2460, so a value of 0.5 puts the content at y 1500.
		_minPosition = _offset + new Vector3(0, _canvas.sizeDelta.y / 2);
		_maxPosition = _offset + new Vector3(0, _content.sizeDelta.y - _canvas.sizeDelta.y / 2);

		// Starts with the content at the top bound.
		OnValueChanged(1);
	}

	void OnEnable()
	{
		// Paired with OnDisable, so a disabled area stops following the scrollbar.
		_scrollbar.onValueChanged.AddListener(OnValueChanged);
	}
	
	void OnDisable()
	{
		_scrollbar.onValueChanged.RemoveListener(OnValueChanged);
	}
	
	void OnValueChanged(float value)
	{
		_content.transform.localPosition = Vector3.Lerp(_minPosition, _maxPosition, 1 - value);
	}
}
