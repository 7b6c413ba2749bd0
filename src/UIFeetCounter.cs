/*
 * Keeps a feet counter label level with the current height in feet and fades it in. Each frame it
 * reads the stacker's feet value, projects that height through the main camera and eases the
 * label's y toward it, keeping its own x and z. The fade starts once the stack count equals 2 and
 * runs once until reset() zeroes the alpha and clears the flag.
 */
using UnityEngine;
using System.Collections;

public class UIFeetCounter : MonoBehaviour
{
    private SnowmanStacker _snowmanStacker;
    private CanvasGroup _canvasGroup;

    public ImageNumber txtFeetCounter;
    private int currentFeet;
    private bool fadeIn = false;
    public Vector3 offset = Vector3.zero;
    private float speed = 10;

    void Awake()
    {
        _snowmanStacker = FindObjectOfType<SnowmanStacker>();
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    void Start()
    {
        reset();
    }

    void OnGameReset()
    {
        reset();
    }

    public void reset()
    {
        StopAllCoroutines();
        _canvasGroup.alpha = 0;
        fadeIn = false;
        updatePosition();
    }

    void Update()
    {
        updatePosition();
    }

    private void updatePosition()
    {
        if (_snowmanStacker.StackCounter == 2 && !fadeIn)
        {
            fadeIn = true;
            StartCoroutine(ShowCounter());
        }

        currentFeet = _snowmanStacker.intFeet;


        var c = new Vector3(0f, currentFeet, 0);
        // The world point (0, feet) is projected to the screen, so one foot counts as one world
        // unit in y. The lerp factor of deltaTime * 10 closes about a sixth of the gap per frame
        // at 60 fps.
        var sc = Camera.main.WorldToScreenPoint(c);
        sc.x = transform.position.x;
        sc.z = transform.position.z;
        transform.position = Vector3.Lerp(transform.position, sc + offset, Time.deltaTime * speed);




        txtFeetCounter.Value = currentFeet;
    }

    IEnumerator ShowCounter()
    {
        float timer = 0f;

        while(timer < 1f)
        {
            timer += Time.deltaTime;

            // Alpha equals the elapsed seconds, so the fade lasts about one second.
            _canvasGroup.alpha = timer;
            yield return null;
        }
    }
}
