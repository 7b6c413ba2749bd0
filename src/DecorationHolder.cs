/*
 * When enabled, the object rolls an integer from 0 to 99 and turns bad if the roll is below the
 * shared bad percentage, so a setting of 10 makes rolls 0 to 9 bad. A bad roll swaps in the bad
 * sprite, sets a uniform scale and switches off child objects. Awake keeps the first sprite and
 * scale so that each enable can restore them. The hidden-children list lets the next enable
 * reactivate only the children that were active before this script switched them off.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorationHolder : MonoBehaviour
{
    public Sprite BadTexture;
    public bool isGood { get; set; }
    public float BadDecorationScale;

    private Sprite _goodTexture;
    private Vector3 _goodScale;
    private readonly List<GameObject> _hiddenChildren = new List<GameObject>();

    void Awake()
    {
        _goodTexture = GetComponent<SpriteRenderer>().sprite;
        _goodScale = transform.localScale;
    }

    void OnEnable()
    {
        int probabilityNum = Random.Range(0, 100);
        isGood = true;
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        renderer.sortingOrder = 1000000;
        renderer.color = Color.white;
        // What an earlier bad roll changed is undone first.
        renderer.sprite = _goodTexture;
        transform.localScale = _goodScale;
        foreach (var child in _hiddenChildren)
            child.SetActive(true);
        _hiddenChildren.Clear();
        if(probabilityNum < GameSettings.Instance.ProbabilityGetBadPercent)
        {
            isGood = false;
            foreach(var child in transform.GetAllChildrenRecursive())
            {
                if (child.gameObject.activeSelf)
                    _hiddenChildren.Add(child.gameObject);
                child.gameObject.SetActive(false);
            }

            renderer.sprite = BadTexture;
            transform.localScale = new Vector3(BadDecorationScale, BadDecorationScale, BadDecorationScale);
        }
    }
}
