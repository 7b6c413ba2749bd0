/*
 * Builds the tree as a vertical stack of randomly chosen piece prefabs over a trunk, each piece
 * ShiftY above the last and narrower by DecreaseRate. Init creates PiecePerScreen pieces. After
 * that, Update treats them as a ring and moves the lowest piece to the top once it drops below the
 * screen, so the tree seems endless. The same check asks the lowest piece whether it was missed
 * and, if so, calls the manager's life-loss callback. Reset restacks the existing pieces from the
 * base.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreeGenerator : MonoBehaviour
{
    public TreePiece[]           TreePiecePrefab;
    public GameObject            TrunkPrefab;
    public GameObject            TutorialPrefab;
    public TreeTutorial          TreeTutorial;
    public int                   PiecePerScreen;
    public float                 InitSize;
    public float                 DecreaseRate;
    public float                 ShiftY;
    public Transform             ParentForDecorations;

    private readonly List<TreePiece> _pieces = new List<TreePiece>();
    private Vector3              _currentPosition;
    private Vector3              _firstDecorPosition ;
    /// <summary>
    /// Counts recycled pieces; taken modulo the piece count, it picks the lowest piece, the next to
    /// be reused.
    /// </summary>
    private int                  _indexToReuse;
    /// <summary>
    /// Number of pieces stacked so far, used to shrink width; it is never wrapped, unlike the reuse
    /// index.
    /// </summary>
    private int                  _imaginaryCountElements;

    private TreeFinaleCamera     _camera;

    private TreeFinaleManager.OnDecLive    _onDecLive;

    /// <summary>
    /// Sorting order for the next piece placed; it rises so newer, higher pieces draw over older
    /// ones.
    /// </summary>
    private int CurrentSortingNumber; 
    
    public void Reset()
    {
        _indexToReuse = 0;
        _imaginaryCountElements = 0;
        _currentPosition = transform.position;

        for (int i = 0; i < _pieces.Count; i++)
        {
            _pieces[i].transform.position = _currentPosition;

            // Width shrinks per element while height stays InitSize; e.g. InitSize 3 and
            // DecreaseRate 0.1 give the fourth piece (count 3) a width of 2.7.
            _pieces[i].transform.localScale = new Vector3(InitSize - _imaginaryCountElements * DecreaseRate, InitSize, 1);

            if(i == 0)
                _pieces[i].InitFirst();
            else
                _pieces[i].Init();

            _pieces[i].GetComponent<SpriteRenderer>().sortingOrder = i;
            _currentPosition.y += ShiftY;
            _imaginaryCountElements++;
        }
        TreeTutorial.CheckTutorial(false);
    }

    public void Init(TreeFinaleCamera cam, TreeFinaleManager.OnDecLive dec)
    {
        _onDecLive = dec;
        _currentPosition        = Vector3.zero;
        _camera                 = cam;
        _indexToReuse           = 0;
        _imaginaryCountElements = 0;
        _currentPosition        = transform.position;
        _firstDecorPosition = _currentPosition;
        // Trunk placement reads the camera, so _camera must be assigned before this call.
        SpawnTrunk();
     
        for (int i = 0; i < PiecePerScreen; i++)
        {
            AddNew(CurrentSortingNumber,i);
            CurrentSortingNumber++;
        }
        TreeTutorial.Inizialize(_camera, TutorialPrefab, _pieces, _firstDecorPosition);
        TreeTutorial.CheckTutorial(false);
    }

    private void Update()
    {
        UpdateCamera();
    }

    private void UpdateCamera()
    {
        // The check point is InitSize above the lowest piece's origin.
        var checkPoint = _pieces[_indexToReuse%_pieces.Count].transform.position;
        checkPoint.y += InitSize;

        if (_onDecLive != null)
        {
            // The probe point is 20 pixels below the screen's bottom-left corner, in world space;
            // a true result from the lowest piece costs a life.
            if (_pieces[_indexToReuse % _pieces.Count].CheckActive(_camera.Camera.ScreenToWorldPoint(new Vector3(0, -20, 0))))
            {
                _onDecLive();
            }
        }

        // Once the check point is more than 5 pixels below the screen bottom, the lowest piece is
        // moved to the top.
        if (_camera.Camera.WorldToScreenPoint(checkPoint).y <  -5f)
        {
            Reuse();
        }
    }

    private void Reuse()
    {
        if (_pieces.Count == 0)
            return;

        var obj = _pieces[_indexToReuse % _pieces.Count].transform;

        obj.position = _currentPosition;

        // Width keeps shrinking with the total count and is clamped at zero; with InitSize 3 and
        // DecreaseRate 0.1 it reaches zero once 30 pieces precede it.
        float scale = InitSize - _imaginaryCountElements*DecreaseRate;

        if (scale <= 0)
            scale = 0;

        obj.localScale = new Vector3(scale, InitSize, 1);

        _pieces[_indexToReuse % _pieces.Count].Init();
        _pieces[_indexToReuse % _pieces.Count].GetComponent<SpriteRenderer>().sortingOrder = CurrentSortingNumber;

        _indexToReuse++;
        CurrentSortingNumber++;

        _imaginaryCountElements++;

        _currentPosition.y += ShiftY;
    }

    private int GetRandomIndex()
    {
        // The integer overload excludes the upper bound, so every prefab index is valid and
        // equally likely.
        return UnityEngine.Random.Range( 0,TreePiecePrefab.Length);
    }

    private void SpawnTrunk()
    {
        Vector3 pos = _camera.transform.position;
        pos.z = 0;
        // The trunk sits at the camera's x, fixed at y -2 on the z=0 plane, and is neither
        // parented nor tracked afterwards.
        pos.y = -2f;
        Instantiate(TrunkPrefab , pos , TrunkPrefab.transform.rotation);
    }

    
    private void AddNew(int order,int index)
    {
        var instance = Instantiate(TreePiecePrefab[GetRandomIndex()]);
        instance.transform.SetParent(transform);
        instance.transform.position 
            = _currentPosition;

        instance.transform.localScale = new Vector3(InitSize - _imaginaryCountElements * DecreaseRate, InitSize, 1);
      
        instance.GetComponent<SpriteRenderer>().sortingOrder = order;
        var p = instance.GetComponent<TreePiece>();
        _pieces.Add(p);
        // Each piece receives the shared parent under which its decorations are placed.
        p.ParentForDecorations = ParentForDecorations;


        // Index 0 uses InitFirst, matching Reset, which also treats the first piece specially.
        if (index == 0)
        {
            p.InitFirst();
        }
        else if (index >1)
        {
            p.Init();
        }

        _currentPosition.y += ShiftY;
        _imaginaryCountElements ++;
    }
}
