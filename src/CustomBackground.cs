/*
 * Drives the end-of-game visuals. Start hides every back piece, and InitAndInsreaseRate shows the
 * first one as the hill and swaps the kids sprite. Update then raises the hill's alpha by GrowRate
 * per second. Once the alpha passes 0.3, the vignette is activated and fades in at FadeSpeed. When
 * the alpha reaches 1, growth stops, SnowMaker.OnGameEnd is called and OnGameEnd fires once.
 */
using UnityEngine;
using UnityEngine.Events;

public class CustomBackground : MonoBehaviour {

    #region public fields
    public UnityEvent OnGameEnd;
    public SnowMaker SnowMaker;
    public GameObject[] BackPieces;
    public float GrowRate;
    public float IncreaseRateBy;
    public SpriteRenderer Vignette;
    public int ShowVignetteOnIndex;
    public float FadeSpeed = 0.3f;
    #endregion


    #region private
    private bool _growing;
    private bool _fadeInVignette;
    private SpriteRenderer _hill;
    #endregion

    public SpriteRenderer SadKids;
    public Sprite HappyKids;

    public SnowLine SnowLineEmitter;

    private bool _isInvoked;

    // Use this for initialization
    void Start() 
    {
        _fadeInVignette = false;
        _growing = false;
        
        for (int i = 0; i < BackPieces.Length; i++)
        {
            BackPieces[i].SetActive(false);
        }
        // BackPieces needs at least one element with a SpriteRenderer, because index 0 is the hill
        // that all later fading works on.
        _hill = BackPieces[0].GetComponent<SpriteRenderer>();
    }

    public void InitAndInsreaseRate()
    {

        _growing = true;
        
        _hill.gameObject.SetActive(true);
        ChangeKids();
    }

    // Update is called once per frame
    void Update()
    {
        FadeIn();
        Growing();
    }

    public void ChangeKids()
    {
        SadKids.sprite = HappyKids;
    }

    void Growing()
    {
        if (!_growing)
        {
            return;
        }

        Color col = _hill.color;
        // Example: with GrowRate 0.5, each second adds 0.5 alpha, so a hill starting at 0 is full
        // after about two seconds.
        col.a += GrowRate * Time.deltaTime;
        if (col.a > 0.3f && _fadeInVignette == false)
        {
            _fadeInVignette = true;
            Vignette.gameObject.SetActive(true);
        }

        if (col.a >= 1)
        {
            col.a = 1;
            _growing = false;
            SnowMaker.OnGameEnd();
            if (!_isInvoked)
            {
                OnGameEnd.Invoke();
                // _isInvoked limits OnGameEnd to a single call even if growth is restarted, while
                // SnowMaker.OnGameEnd above runs on every completion.
                _isInvoked = true;
            }
        }
        _hill.color = col;
    }

    void FadeIn()
    {
        if (!_fadeInVignette)
        {
            return;
        }

        Color col = Vignette.color;
        col.a += Time.deltaTime * FadeSpeed;
        if (col.a >= 1)
        {
            col.a = 1;
            _fadeInVignette = false;
        }
        Vignette.color = col;
    } 

}
