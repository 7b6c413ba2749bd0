/*
 * Turns the first touch into drawing. A starting touch resets the LineEmitter's points and turns
 * on the snowflake particles, and a moving touch feeds its position to both. A lifted or cancelled
 * touch stops emission, and the first such end fires OnFirstLineDrawen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DrawabelCanvasEmitter : MonoBehaviour, ILineVertex {

    public DrawableCanvasNew Canvas;
    public Image NewImage;
    public LineEmitter LineEmitter;
    public SnowFlakeSystem PartSystem;

    public UnityEvent OnFirstLineDrawen;
    public UnityEvent OnTouchDown;

    private readonly List<Vector2> vertices_ = new List<Vector2>(); 

	// Use this for initialization
	void Start ()
	{
        if (Canvas)
	    {
	        Canvas.ImageToRender = NewImage;
	    }

        PartSystem.EnableEmit(false);
	}

    public List<Vector2> GetVertices()
    {
        return vertices_;
    }

    private bool _firstLineDrawen;



	// Update is called once per frame
	void Update ()
	{
	    if (Input.touchCount == 0)
	    {
	        return;
	    }
        // This is a screen position in pixels, and Drawing passes it on unconverted, so
        // LineEmitter stores points and measures distances in screen space.
        var pos = Input.GetTouch(0).position;

	    // A stationary touch matches none of these branches and does nothing that frame.
	    if (Input.GetTouch(0).phase == TouchPhase.Began)
	    {
	        BeginDraw();
	    }
        else if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
	    {
	        EndDraw();
	    }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved)
	    {
	        Drawing(pos);
	    }
	}

    void BeginDraw()
    {
        if (OnTouchDown != null)
        {
            OnTouchDown.Invoke();
        }
        PartSystem.EnableEmit(true);
        PartSystem.gameObject.SetActive(true);
        LineEmitter.ClearPoints();
        // Init runs on every touch start, not only the first, so SnowFiller and CustomBackground
        // are re-initialised with each stroke.
        LineEmitter.Init(this);
    }

    void EndDraw()
    {
        PartSystem.EnableEmit(false);

        if (!_firstLineDrawen)
        {
            _firstLineDrawen = true;
            OnFirstLineDrawen.Invoke();
        }
    }

    void Drawing(Vector3 pos)
    {
        PartSystem.EmitPosition = pos;
        LineEmitter.TryPutPoint(pos);
    }
}
