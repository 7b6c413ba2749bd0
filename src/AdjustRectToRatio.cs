/*
 * Once at start, it scales the rect's height by the configured aspect over the screen's aspect and
 * prints the result.
 */
using UnityEngine;

public class AdjustRectToRatio : MonoBehaviour {

    [SerializeField]
    private Vector2 currentRatio;
    private RectTransform rectTransform;


	void Start () {
        rectTransform = GetComponent<RectTransform>( );
        // For example, a height of 1000 with a ratio of 16:9 on a 4:3 screen gives floor(1000 /
        // 1.333 * 1.778) = 1333.
        rectTransform.sizeDelta = new Vector2( rectTransform.sizeDelta.x, Mathf.FloorToInt( rectTransform.sizeDelta.y / ( (float)Screen.width / (float)Screen.height ) * ( currentRatio.x / currentRatio.y ) ) );
        print( rectTransform.sizeDelta.y );
    }
}
