/*
 * Each frame, copies the serialized _parent's anchoredPosition onto this object's RectTransform;
 * nothing moves until Start has cached that RectTransform.
 */
using UnityEngine;

public class DottedLineMovement : MonoBehaviour
{
    [SerializeField]
    private RectTransform _parent;
    Vector3 _tmpPosition;
    RectTransform _transfrom;
    
    void Start()
    {
        _transfrom = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        MoveLine();
    }

    void MoveLine()
    {
        if (!_transfrom)
            return;

        _transfrom.anchoredPosition = _parent.anchoredPosition;
    }
}
