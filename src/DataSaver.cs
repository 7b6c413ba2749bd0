/*
 * Holds a HandbookData of pages and converts it to and from live content: drawn strokes, stickers
 * and a photo per page. LoadData has to run before any other call, since every method reads
 * _handbookData. Loaded strokes are rebuilt through InkManager and attached to their page with
 * PageManager. Stickers move between the shared _stickerParent and a Page. DataSerializer and
 * PageManager are taken from the same GameObject in Awake. With AutoSave set, the data is written
 * back when the component is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Serialized form of one stroke: the ink index, its depth and the point lists of its segments.
/// </summary>
[Serializable]
public class BrushData
{
    public short ink;
    public float z;
    public List<SegmentData> SegmentData = new List<SegmentData>();
}
    /// <summary>
    /// One segment of a stroke as an ordered list of serialized points.
    /// </summary>
    [Serializable]
public class SegmentData
{
    public List<PointData> pointData = new List<PointData>();
}

public class DataSaver : MonoBehaviour
{
    /// <summary>
    /// Receives the stored photo bytes and whether the photo is upside down.
    /// </summary>
    public delegate void PhotoCallback(byte[] data, bool flipped);

    [SerializeField] private RectTransform _stickerParent;
    [SerializeField] private GameObject _stickerPrefab;
    [SerializeField] private Sprite[] _stickerSprites;

    public bool AutoSave = false;

    private HandbookData _handbookData;
    private DataSerializer _dataSerializer;
    private PageManager _pageManager;

    private void Awake()
    {
        _dataSerializer = GetComponent<DataSerializer>();
        _pageManager = GetComponent<PageManager>();
    }

    void OnDisable()
    {
        if (!AutoSave)
        {
            return;
        }

        _dataSerializer.Save(_handbookData);
    }

    public void LoadData()
    {
        // A null result means nothing was stored, so a fresh handbook of 14 empty pages is built.
        // Their sticker lists are left null, which LoadPage allows for.
        _handbookData = (HandbookData)_dataSerializer.Load();
        if ( _handbookData == null)
        {
            _handbookData = new HandbookData();
            _handbookData.PageData = new PageData[14];
            for (int i = 0; i < _handbookData.PageData.Length; i++)
            {
                _handbookData.PageData[i] = new PageData();
                _handbookData.PageData[i].Brushes = new List<BrushData>();
            }
        }
        else
        {
            LoadBrushes();
        }
       
    }

    /// <summary>
    /// Rebuilds each saved stroke point by point. Colour comes back from r, g, b, a bytes, and
    /// normal and position from two-element x, y arrays, which is the layout SaveBrush writes.
    /// </summary>
    private void LoadBrushes()
    {
        foreach (PageData pageData in _handbookData.PageData)
        {
            foreach (BrushData brush in pageData.Brushes)
            {
                List<List<LineRecorder.LinePoint>> lineSegments = new List<List<LineRecorder.LinePoint>>();
                foreach (SegmentData data in brush.SegmentData)
                {
                    List<LineRecorder.LinePoint> linePoints = new List<LineRecorder.LinePoint>();                   
                    foreach (PointData pointData in data.pointData)
                    {
                        LineRecorder.LinePoint linePoint = new LineRecorder.LinePoint();
                        linePoint.absoluteIndex = pointData.absoluteIndex;
                        linePoint.color = new Color32(pointData.color[0], pointData.color[1], pointData.color[2],  pointData.color[3]);
                        linePoint.creationTime =  pointData.creationTime;
                        linePoint.normal = new Vector2(pointData.normal[0], pointData.normal[1]);
                        linePoint.pos = new Vector2(pointData.pos[0], pointData.pos[1]);
                        linePoint.progress = pointData.progress;
                        linePoint.relativeIndex = pointData.relativeIndex;
                        linePoint.width = pointData.width;
                        linePoints.Add(linePoint);
                    }
                    lineSegments.Add(linePoints);
                }
                InkBase inkBase = InkManager.Instance.SetLinePoints(lineSegments, brush.ink, brush.z);
                // Each rebuilt stroke is attached to its page, whose number is its index in the
                // array; PageNumber is set only for pages passed through SavePage.
                _pageManager.SetBrush(inkBase, Array.IndexOf(_handbookData.PageData, pageData));
            }
        }
    }

    /// <summary>
    /// Moves every sticker under _stickerParent onto the page and records it. The page's sticker
    /// data and its Stickers list are replaced, not appended to.
    /// </summary>
    public void SavePage(int pageNumber, Page page)
    {
        _handbookData.PageData[pageNumber].PageNumber = pageNumber;
        _handbookData.PageData[pageNumber].Stickers = new List<StickerData>();

        page.Stickers = new List<Transform>();

        // The loop always takes child 0, because SetParent removes that child from _stickerParent
        // and the count drops each pass.
        while (_stickerParent.childCount > 0)
        {
            Transform sticker = _stickerParent.GetChild(0);
            StickerData stickerData = new StickerData();
            stickerData.x = sticker.localPosition.x;
            stickerData.y = sticker.localPosition.y;
            stickerData.z = sticker.localPosition.z;
            // Stickers are stored by index into _stickerSprites, matched on the object's name.
            stickerData.Texture = GetTexture(sticker.name);

            page.Stickers.Add(sticker);
            _handbookData.PageData[pageNumber].Stickers.Add(stickerData);


            sticker.SetParent(page.transform, false);
            // Adds _stickerParent's local offset, because the position was relative to that parent
            // and SetParent keeps local values here.
            sticker.localPosition += _stickerParent.localPosition;
        }
    }

    /// <summary>
    /// Save photo for creating an instance of a photo
    /// </summary>
    /// <param name="pageNumber">current page number</param>
    /// <param name="data">data of the photo (byte)</param>
    /// <param name="flipped">is the photo flipped upside down</param>
    public void SavePhoto(int pageNumber, byte[] data, bool flipped)
    {
        _handbookData.PageData[pageNumber].photoBytes = data;
        _handbookData.PageData[pageNumber].photoFlipped = flipped;
    }

    /// <summary>
    /// load saved photo and use the photo callback to create the instance later on
    /// </summary>
    /// <param name="pageNumber">page number</param>
    /// <param name="_callback">callback to be invoked after loading the photo</param>
    public void LoadPhoto(int pageNumber, PhotoCallback _callback)
    {
        // The callback runs right away with whatever is stored, which may be null bytes if no
        // photo was saved for the page.
        byte[] bytes = _handbookData.PageData[pageNumber].photoBytes;
        bool isFlipped = _handbookData.PageData[pageNumber].photoFlipped;
        _callback.Invoke(bytes, isFlipped);
    }
    
    public void SaveBrush (List<List<LineRecorder.LinePoint>> lineSegments, int inkIndex, float z)
    {
        // Nothing is saved for a null list, one with one segment or fewer, or while InkManager has
        // no child objects.
        if (lineSegments == null || lineSegments.Count <= 1 || InkManager.Instance.transform.childCount == 0) return;
        var brushData = new BrushData();
        _pageManager.SetBrush();
        // The last segment is never saved: with 3 segments only indices 0 and 1 are stored.
        for (var j = 0; j < lineSegments.Count - 1; j++)
        {
            var segmentData = new SegmentData();
            foreach (var linePoint in lineSegments[j])
            {
                var pointData = new PointData();
                pointData.absoluteIndex = (short) linePoint.absoluteIndex;
                pointData.color = new[]{linePoint.color.r,  linePoint.color.g, linePoint.color.b, linePoint.color.a};
                pointData.creationTime = linePoint.creationTime;
                pointData.normal = new[] {linePoint.normal.x, linePoint.normal.y};
                pointData.pos = new[] {linePoint.pos.x, linePoint.pos.y};
                pointData.progress = linePoint.progress;
                pointData.relativeIndex = (short) linePoint.relativeIndex;
                pointData.width = linePoint.width;
                segmentData.pointData.Add(pointData);
            }

            // Ink and depth are the same on each pass, so the last pass leaves them equal to the
            // arguments.
            brushData.ink = (short) inkIndex;
            brushData.z = z;
            brushData.SegmentData.Add(segmentData);
        }
        // The stroke goes to the page PageManager reports as current, not to a page chosen by the
        // caller.
        _handbookData.PageData[_pageManager.CurrentPage].Brushes.Add(brushData);
    }

    /// <summary>
    /// Builds the stored stickers under _stickerParent, then hands them to SavePage, which moves
    /// them onto the page and rebuilds its lists. With no stickers it returns early, and
    /// page.Stickers stays untouched.
    /// </summary>
    public void LoadPage(int pageNumber, Page page)
    {
        if (_handbookData.PageData[pageNumber].Stickers == null || _handbookData.PageData[pageNumber].Stickers.Count == 0)
            return;

        foreach (StickerData stickerData in _handbookData.PageData[pageNumber].Stickers)
        {
            GameObject sticker = Instantiate(_stickerPrefab);
            sticker.transform.SetParent(_stickerParent, false);
            sticker.transform.position = transform.position;
            sticker.GetComponent<Sticker>().Init(_stickerSprites[stickerData.Texture], _stickerParent, false);
            sticker.name = _stickerSprites[stickerData.Texture].name;

            sticker.transform.localPosition = new Vector3(stickerData.x, stickerData.y, stickerData.z);
            sticker.SetActive(true);
        }

        SavePage(pageNumber, page);
    }

    /// <summary>
    /// Returns the index of the first sprite with that name, or 0 when none matches.
    /// </summary>
    private int GetTexture(string textureName)
    {
        for (int i = 0; i < _stickerSprites.Length; i++)
        {
            if (_stickerSprites[i].name == textureName)
                return i;
        }
        return 0;
    }
}
