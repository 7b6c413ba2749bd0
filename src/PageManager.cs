/*
 * Runs the handbook's pages: it loads saved data for every page at start, and on each turn saves
 * the page being left, shows the target page and plays the next or back animation. When the
 * animation ends, OnAnimationComplete hides the old page and moves the new page's stickers under
 * the shared sticker parent. It also swaps which brush strokes are visible and restores the ink of
 * the current tab. _isTweening blocks new turns until then, and _currentPage already points at the
 * target while the animation runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageManager : MonoBehaviour
{
    #region Variables

    [SerializeField] private Page[] _pages;

    [SerializeField] private Transform _stickerParent;
    [SerializeField] private ResetEraser _resetEraser;

    [SerializeField] private Transform _canvasUI;

    [SerializeField] private GameObject _tabParent;

    [SerializeField] private GameObject _nextButton;
    [SerializeField] private GameObject _backButton;
    [SerializeField] private GameObject _doneButton;

    [SerializeField] private InkManager _inkManager;
    [SerializeField] private TabManager _tabManager;

	[Header("Animation")]
    [SerializeField] private PageAnimation _animationNext;
    [SerializeField] private PageAnimation _animationBack;
	
	[Header("Render")]
    [SerializeField] private Camera _renderCamera;
	[SerializeField] private RenderImage _renderImage;
	[SerializeField] private Transform _maskCanvas;
    [SerializeField] private Camera _backgroundCamera;

	[Header("Screenshot")]
	[SerializeField] private SaveCreation _screenshotSaver;

	private int _currentPage;
	private int _direction;
	private bool _isTweening;

	public int CurrentPage { get { return _currentPage; } }

	/// <summary>
	/// Meaningful after a turn has started, since _currentPage has moved by _direction; e.g.
	/// turning back from 3 gives current 2 and previous 3.
	/// </summary>
	public int PreviousPage { get { return _currentPage - _direction; } }

	private DataSaver _dataSaver;

	#endregion
	
	#region MonoBehaviour

	private void Start()
	{
		// DataSaver must sit on this same object; global data loads before any page.
		_dataSaver = this.GetComponent<DataSaver>();

		_dataSaver.LoadData(); // Load the 'global' data
		
		for (int i = 0; i < _pages.Length; i++)
		{
			_dataSaver.LoadPage(i, _pages[i]);
		}
	}

	#endregion

	#region Methods

	public void ChangePage(int dir)
	{
		if (_isTweening)
		{
            return;
		}

		// Only inner pages are saved: with six pages, indices 2 to 4, the same range that shows
		// the tabs.
		if (_currentPage > 1 && _currentPage < _pages.Length - 1)
		{
			SaveScreenShot();
			SavePage();
		}

		var targetPage = _currentPage + dir;

		if (targetPage < 0 || targetPage >= _pages.Length)
		{
            return;
		}

		// A direction of 0 starts no turn, so nothing would clear the flag.
		_isTweening = dir != 0;
		_direction = dir;

		_pages[targetPage].gameObject.SetActive(true);
		
		if (dir != 0)
		{
			ToPage();
		}
	}

	public void SaveScreenShot()
	{
		_screenshotSaver.TakeScreenshot(_currentPage);
	}

	public void SavePage()
	{
		_inkManager.SaveCurrentBrush();
		_dataSaver.SavePage(_currentPage, _pages[_currentPage]);
	}

    public void SetBrush()
    {
        if (_inkManager.transform.childCount == 0) return;

        Transform newBrush = _inkManager.transform.GetChild(0);

		// Add the brush to the page
        _pages[_currentPage].Brushes.Add(newBrush);
	    newBrush.SetParent(_pages[_currentPage].Inkparent, true);
    }

    public void SetBrush(InkBase brush, int page)
    {
        _pages[page].Brushes.Add(brush.transform);
        brush.transform.SetParent(_pages[page].Inkparent, true);
        // Strokes loaded for a page start hidden; OnAnimationComplete shows them when that page is
        // reached.
        brush.gameObject.SetActive(false);
    }

	public void ToPage()
	{
		var targetPage = _currentPage + _direction;

        // Tabs show on inner pages, Back after the first page, Next before the last, and Done only
        // on the last.
        _tabParent.SetActive(targetPage > 1 && targetPage < _pages.Length-1);
        
		_backButton.SetActive(targetPage > 0);
		_nextButton.SetActive(targetPage < _pages.Length-1);
        _doneButton.SetActive(targetPage > _pages.Length - 2);

		_inkManager.SetInk(BrushType.none);

		// This HoldInPlace component is destroyed again in OnAnimationComplete.
		_pages[targetPage].gameObject.AddComponent<HoldInPlace>();
		
		var direction = _direction > 0 ? _animationNext : _animationBack;
		direction.StartTween(OnAnimationComplete, _pages[targetPage].gameObject);

        // Updated before the tween ends, so PreviousPage now names the page being left.
        _currentPage = targetPage;
	}

	private void OnAnimationComplete(GameObject page)
	{
		page.transform.SetParent(this.transform, true);
		Destroy(page.GetComponent<HoldInPlace>());

		_pages[PreviousPage].gameObject.SetActive(false);

		_isTweening = false;

		foreach (var sticker in _pages[_currentPage].Stickers)
		{
			sticker.SetParent(_stickerParent, false);
			sticker.localPosition -= _stickerParent.localPosition;
		}
		
		// Disable strokes of previous page
		foreach (var brush in _pages[_currentPage - _direction].Brushes)
		{
			// Unity reports destroyed objects as null, so removed strokes are skipped.
			if (brush != null)
			{
				brush.gameObject.SetActive(false);
			}
		}

		foreach (var brush in _pages[_currentPage].Brushes)
		{
			if (brush != null)
			{
				brush.gameObject.SetActive(true);
			}
		}

        if (_tabParent.activeInHierarchy)
        {
            _inkManager.SetInk(_tabManager.currentTab.brushType);
        }
        
		StartCoroutine(_resetEraser.UpdateOnce()); // Update the eraser onto the correct page;
	}
	#endregion
}
