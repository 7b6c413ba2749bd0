/*
 * Builds an endless vertical tree from PiecePerScreen sprite pieces. Each piece is picked at
 * random from TreePiecePrefab and stacked upward from root with overlapping edges. While the game
 * runs, the bottom piece is moved to the top once it drops below the screen. After the game ends,
 * the top piece is moved back under the bottom while it sits above the screen, so the tree unwinds
 * downward. Width shrinks by DecreaseRate per level above the base, and sorting order drops by one
 * per level, so higher pieces draw behind lower ones. A SnowmanStacker game reset destroys the
 * pieces and rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DecorationTree : MonoBehaviour
{
    public SnowmanStacker snowmanStacker;
    public GameObject[] TreePiecePrefab;
    /// <summary>
    /// Pieces ordered from bottom (index 0) to top (last); GetFirst and GetLast call
    /// Enumerable.First/Last, which throw on an empty list, so PiecePerScreen must be at least 1.
    /// </summary>
    readonly List<GameObject> _pieces = new List<GameObject>();
    public int PiecePerScreen;
    public float InitSize;
    public float DecreaseRate;

    public Camera MainCamera;

    /// <summary>
    /// Level of the next piece above the top, counted from the base: it rises by one for each piece
    /// added or moved up and falls by one for each piece moved back down.
    /// </summary>
    int _imaginaryCountElements;
    /// <summary>
    /// Sorting order for the next piece AddNew creates; it starts at 9 and falls by one per piece.
    /// </summary>
    int _sortingOrder = 9;

    void OnEnable()
    {
        snowmanStacker.OnGameReset += Reset;
    }

    void OnDisable()
    {
        snowmanStacker.OnGameReset -= Reset;
    }

    public void Reset()
    {
        _sortingOrder = 9;
        for (int i = 0; i < _pieces.Count; ++i)
        {
            Destroy(_pieces[i]);
        }
        _pieces.Clear();
        // Start sets the level count back to zero and stacks a new set of pieces from root.
        Start();
    }

    public Transform root;

    public void Start()
    {
        _imaginaryCountElements = 0;
        for (int i = 0; i < PiecePerScreen; ++i)
        {
            AddNew();
        }
    }

    void Update()
    {
        UpdateCamera();
    }

    void UpdateCamera()
    {

        if (!snowmanStacker.gameEnded)
        {


            // The test point is the bottom piece's position raised by its sprite height; when this
            // is below screen y 0, the piece is recycled.
            Vector3 screenPoint = GetFirst().transform.position;
            screenPoint.y += GetFirst().sprite.bounds.size.y;

            if (MainCamera.WorldToScreenPoint(screenPoint).y < 0)
            {

                Reuse();
            }
        }
        else
        {
            // Recycling downward stops once the bottom piece is back at level 0; with
            // PiecePerScreen 5, that happens when the count returns to 5.
            if (_imaginaryCountElements > PiecePerScreen)
            {
                Vector3 screenPoint = GetLast().transform.position;
                screenPoint.y += GetLast().sprite.bounds.size.y;

                if (MainCamera.WorldToScreenPoint(screenPoint).y > Screen.height)
                {
                    ReuseInverse();
                }
            }
        }

    }

    void Reuse()
    {

        GameObject first = _pieces.First();
        Vector3 newPos = _pieces.Last().transform.position;
        float h = GetLast().sprite.bounds.size.y;

        // Each piece sits 90% of its own height plus 90% of the top piece's height above that top
        // piece. For example, a top at y 4 with height 2 and a moved piece of height 3 gives y = 4
        // + 1.8 + 2.7 = 8.5.
        newPos.y += h * 0.9f;

        h = first.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
        newPos.y += h * 0.9f;

        first.transform.position = newPos;

        // Width narrows with the level. With InitSize 1 and DecreaseRate 0.05, level 4 gets width
        // 0.8, and level 25 would be −0.25 and is clamped to 0.
        float xScale = InitSize - (_imaginaryCountElements * DecreaseRate);

        if (xScale <= 0)
            xScale = 0;

        first.transform.localScale = new Vector3(xScale, InitSize, 1);
        first.transform.localRotation = Quaternion.identity;

        // Sorting one below the current top keeps the per-level ordering that AddNew set up.
        first.GetComponent<SpriteRenderer>().sortingOrder = GetLast().sortingOrder - 1;

        _imaginaryCountElements++;

        // Moving the bottom entry to the end keeps _pieces ordered bottom to top.
        _pieces.RemoveAt(0);
        _pieces.Add(first);

    }

    void ReuseInverse()
    {

        GameObject last = _pieces.Last();
        Vector3 newPos = _pieces.First().transform.position;

        float h = GetFirst().sprite.bounds.size.y;
        // Mirrors Reuse: the moved piece goes 90% of the bottom piece's height plus 90% of its own
        // height below the bottom piece.
        newPos.y -= h * 0.9f;

        h = last.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
        newPos.y -= h * 0.9f;

        last.transform.position = newPos;


        // The new bottom piece takes the place below the first one, PiecePerScreen + 1 below the
        // next top.
        float xScale = InitSize - ((_imaginaryCountElements - PiecePerScreen - 1) * DecreaseRate);

        if (xScale <= 0)
            xScale = 0;

        last.transform.localScale = new Vector3(xScale, InitSize, 1);
        last.transform.localRotation = Quaternion.identity;

        // Sorted one above the current bottom, as Reuse sorts a new top one below the top.
        last.GetComponent<SpriteRenderer>().sortingOrder = GetFirst().sortingOrder + 1;
        _imaginaryCountElements--;

        _pieces.RemoveAt(_pieces.Count - 1);
        // Inserting at the front keeps _pieces ordered bottom to top.
        _pieces.Insert(0, last);

    }

    int GetRandomIndex()
    {
        return Random.Range(0, TreePiecePrefab.Length);
    }

    void AddNew()
    {
        GameObject piece = Instantiate(TreePiecePrefab[GetRandomIndex()]);
        piece.transform.SetParent(transform);

        SpriteRenderer renderer = piece.GetComponent<SpriteRenderer>();

        renderer.sortingOrder = _sortingOrder;

        _sortingOrder--;

        Vector3 newPos = root.position;
        // The first piece is placed relative to root; each later piece stacks on the current top.
        if (_pieces.Count > 0)
        {
            newPos = _pieces.Last().transform.position;
            float h = GetLast().sprite.bounds.size.y;
            newPos.y += h * 0.9f;
        }

        float height = renderer.sprite.bounds.size.y;
        newPos.y += height * 0.9f;

        piece.transform.position = newPos;
        piece.transform.localRotation = Quaternion.identity;


        piece.transform.localScale = new Vector3(InitSize - (_imaginaryCountElements * DecreaseRate), InitSize, 1);

        _pieces.Add(piece);

        _imaginaryCountElements++;
    }

    SpriteRenderer GetFirst()
    {
        return _pieces.First().GetComponent<SpriteRenderer>();
    }

    SpriteRenderer GetLast()
    {
        return _pieces.Last().GetComponent<SpriteRenderer>();
    }
}
