/*
 * Runs the sled level loop. Start places the sledge and runs the intro sequence, which ends in
 * SetupLevel and turns on line drawing. When drawing ends, the next full tap launches the sledge
 * at a fixed angle and speed. Each frame, UpdateSlide watches for a timeout or a stall. Fail,
 * finish and pickup events from SledEvents end the run or change the score. Lives fall with each
 * failure. Hearts (the pickup count) are saved at each Continue so that Retry can roll them back
 * to that saved value.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SledRacer : MonoBehaviour
{
    public float ForceMagnitude = 5;
    public float SlidingTimeoutSec = 8;
    /// <summary>
    /// Multiplier applied to the sledge's current velocity on every pickup, so boosts compound.
    /// </summary>
    public float PickupBoostFactor = 1.25f;

    [HideInInspector]
    public int LevelIndex = 0;

    /// <summary>
    /// Line input; ReadyToDraw is set to true only in SetupLevel and cleared on drawing end,
    /// Continue and Retry.
    /// </summary>
    public SledLineRecorder LineRecoreder;
    public Text HeartCount;
    public int maxLifes;

    [HideInInspector]
    public int lifesCount;
    public HealthBar HealthBar;
    public Animator SledgeAnimator;

    public Transform SledgeGo;
    public Transform SledgeSpawnPoint;
    public float ForceAngle = 0f;
    public GameObject EndGameTrigger;

    public PickupSpawner PickupSpawner;

    [Header("Events")]
    public UnityEvent OnLevelReset;
    public UnityEvent OnLevelSetup;
    public UnityEvent OnLevelStart;
    public UnityEvent OnLevelEnd;
    public UnityEvent OnLevelFail;
    public UnityEvent OnThrowEvent;

    [Space(10)]
    public SledLevelManager LevelManager;

    public SledPanel ScreenshotPanel;
    [FormerlySerializedAs("PopupEndFail")] 
    public SledPanel PopupEnd;
    public SledPanel PopupMissed;
    public SledPanel PopupStuck;
    public VoiceOverManager VoiceOver;
    public HandDrawLineFeedback HandFeedback;
    public AudioSource PickupSound, AlmostSound;

    [Space(10)]
    public Button PauseButton;

    /// <summary>
    /// True from launch until StopSliding; the stall and timeout checks and the end-trigger handler
    /// only act while it is set.
    /// </summary>
    private bool _isSliding;
    private Vector3 _nextWaypoint;
    private float _timeSlidingBegun;
    /// <summary>
    /// Set once the finish gate is reached; it stops the stall check from raising a fail and keeps
    /// the end trigger from failing the run. Reset clears it.
    /// </summary>
    private bool _isGateEntered;
    private Rigidbody2D _sledgeRB;
    private bool _eventsAdded;
    /// <summary>
    /// Set by OnDrawingEnded and cleared by the launch, Retry or OnThrow; UpdateMouse reads taps
    /// only while it is set.
    /// </summary>
    private bool _drawingFinished;
    /// <summary>
    /// Records that a tap started while unpaused, so a release only launches after a matching
    /// press.
    /// </summary>
    private bool _screenTapped;
    private int _heartsCount;
    private Vector2 _savedGravity;
    private bool _startAnimation = true;
    private Vector3 _initPos;
    private bool _playedTutorial;
    private float _animationTime;
    /// <summary>
    /// Heart total saved at the start of the current level; Retry restores _heartsCount to this
    /// value.
    /// </summary>
    private int _currentLevelPoints;

    private bool PickupsCollected
    {
        // True when the score manager's pickup count has reached the number the spawner produced,
        // e.g. 3 of 3.
        get { return SledScoreManager.Singleton.PickupCount >= PickupSpawner.GetSpawnedPickupsCount(); }
    }

    private void Awake()
    {
        lifesCount = maxLifes;
        HealthBar.UpdateHealth(lifesCount);

        _savedGravity = Physics2D.gravity;
        // Overrides global 2D gravity for the whole scene; OnDisable restores the value saved
        // here.
        Physics2D.gravity = new Vector2(0, -40);
        _sledgeRB = SledgeGo.GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        InkManager.Instance.SetInk(BrushType.snowSlide);
        Reset();
        InitSledgeForAnimation();
        PauseButton.interactable = true;
    }

    private void Update()
    {
        UpdateSlide();
        UpdateStartAnimation();
        UpdateMouse();
    }

    private void OnEnable()
    {
        AddListener();
    }

    private void OnDisable()
    {
        Physics2D.gravity = _savedGravity;
        RemoveListener();
    }

    public void StartSliding()
    {
        OnLevelStart.Invoke();
        // Zeroes the sledge velocity before launch; the body stays kinematic until the tap release
        // in UpdateMouse.
        ResetSpawnPoint();
    }

    public void OnThrow()
    {
        _drawingFinished = false;
        _timeSlidingBegun = Time.time;
        _isSliding = true;
        Camera.main.SendMessage("StartZoomFollowing", SledgeGo);
        OnThrowEvent.Invoke();
    }

    public void Continue()
    {
        PauseButton.interactable = true;
        // Saves the hearts earned so far, so a later Retry on the new level only drops hearts
        // picked up on that level.
        _currentLevelPoints = _heartsCount;
        SledEvents.Instance.Raise(new OnContinueEvent());
        OnLevelReset.Invoke();
        InitSledgeForAnimation();
        SetupLevel();
        Camera.main.SendMessage("ResetZoomFast");
        LineRecoreder.ReadyToDraw = false;
        LineRecoreder.Reset();
    }

    public void Retry()
    {
        _heartsCount = _currentLevelPoints;
        HeartCount.text = _heartsCount.ToString();
        InkManager.Instance.ClearAll();
        InkManager.Instance.SetInk(BrushType.snowSlide);
        SledEvents.Instance.Raise(new OnRetryEvent());
        SledEvents.Instance.Raise(new OnResetScoreEvent());
        OnLevelReset.Invoke();
        InitSledgeForAnimation();
        Camera.main.SendMessage("ResetZoomFast");
        Camera.main.SendMessage("StopZoomFollowing");
        // Clears pickups left from the failed attempt.
        PickupSpawner.DespawnPickups();
        LineRecoreder.Reset();
        LineRecoreder.ReadyToDraw = false;
        _isSliding = false;
        _screenTapped = false;
        _drawingFinished = false;
    }

    public void HardReset()
    {
        _currentLevelPoints = 0;
        // Zeroing both counters here means the Retry call below restores hearts to 0.
        _heartsCount = 0;
        lifesCount = maxLifes;
        HeartCount.text = _heartsCount.ToString();
        HealthBar.UpdateHealth(lifesCount);
        LevelManager.Reset();
        LevelIndex = 0;
        Retry();
    }

    public void ResetSpawnPoint()
    {
        var sledgeRigidbody = SledgeGo.GetComponent<Rigidbody2D>();
        sledgeRigidbody.velocity = Vector2.zero;
    }

    public void OnDrawingEnded()
    {
        LineRecoreder.ReadyToDraw = false;
        _drawingFinished = true;
        StartSliding();

        PathController.Singleton.IsStartEndPointsEnabled = false;
        // Clears the guide line; drawing is now closed until the next SetupLevel.
        PathController.Singleton.ClearLine();
        HandFeedback.gameObject.SetActive(false);
    }

    public void OnClearLine()
    {
        InkManager.Instance.ClearAll();
        InkManager.Instance.SetInk(BrushType.snowSlide);
    }

    public void SetupLevel()
    {
        LineRecoreder.ReadyToDraw = true;
        Reset();

        // The tutorial guide, hand hint and voice-over run only on the first setup of level 0 per
        // component lifetime, because _playedTutorial is never cleared.
        if (IsTutorial() && !_playedTutorial)
        {
            PathController.Singleton.DrawLine();
            HandFeedback.gameObject.SetActive(true);
            VoiceOver.Reset();
            VoiceOver.StartVoice(2);
            _playedTutorial = true;
        }

        // Pickup count restarts per level, so PickupsCollected compares against this level's
        // spawns only.
        SledScoreManager.Singleton.PickupCount = 0;
    }

    private bool IsTutorial()
    {
        return LevelIndex == 0;
    }

    private void AddListener()
    {
        // The guard stops a second registration if OnEnable runs again without OnDisable in
        // between.
        if (_eventsAdded) return;

        _eventsAdded = true;
        SledEvents.Instance.AddListener<OnGameEndTriggerEvent>(OnGameEndTrigger);
        SledEvents.Instance.AddListener<OnFailEvent>(OnFail);
        SledEvents.Instance.AddListener<OnFinishEvent>(OnFinish);
        SledEvents.Instance.AddListener<OnPickupEvent>(OnPickup);
    }

    private void RemoveListener()
    {
        _eventsAdded = false;
        SledEvents.Instance.RemoveListener<OnGameEndTriggerEvent>(OnGameEndTrigger);
        SledEvents.Instance.RemoveListener<OnFailEvent>(OnFail);
        SledEvents.Instance.RemoveListener<OnFinishEvent>(OnFinish);
        SledEvents.Instance.RemoveListener<OnPickupEvent>(OnPickup);
    }

    private void OnGameEndTrigger(OnGameEndTriggerEvent e)
    {
        // Ignores the trigger unless a run is active. When the gate was already entered, the run
        // only stops sliding and no fail follows.
        if (!_isSliding) return;

        StopSliding();
        if (!_isGateEntered)
        {
            PopupStuck.ShowPanel(LevelIndex + 1, _heartsCount);
            // Making the body kinematic and zeroing its velocity freezes the sledge where it
            // failed.
            SledgeGo.GetComponent<Rigidbody2D>().isKinematic = true;
            SledgeGo.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            LevelFail();
        }

        Camera.main.SendMessage("StopZoomFollowing");
    }

    private void OnFail(OnFailEvent e)
    {
        // Unlike the end trigger, this handler does not check _isSliding.
        StopSliding();
        PopupStuck.ShowPanel(LevelIndex + 1, _heartsCount);
        SledgeGo.GetComponent<Rigidbody2D>().isKinematic = true;
        SledgeGo.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        LevelFail();
    }

    private void LevelFail()
    {
        OnLevelEnd.Invoke();
        // One life is lost per failure. At exactly zero the other popups are hidden before the end
        // and screenshot panels are shown; otherwise OnLevelFail fires.
        lifesCount--;
        HealthBar.UpdateHealth(lifesCount);
        if (lifesCount == 0)
        {
            PopupMissed.gameObject.SetActive(false);
            PopupStuck.gameObject.SetActive(false);
            PopupEnd.gameObject.SetActive(false);
            ScreenshotPanel.ShowPanel(LevelIndex + 1, _heartsCount);
            PopupEnd.ShowPanel(LevelIndex + 1, _heartsCount);
        }
        else
        {
            OnLevelFail.Invoke();
        }
    }

    private void OnFinish(OnFinishEvent e)
    {
        PauseButton.interactable = false;
        // The stop is delayed by half a second so the sledge keeps moving briefly past the gate.
        Invoke("StopSliding", 0.5f);
        {
            _isGateEntered = true;
            // A false result from NextLevel is treated as the last level, so the end panels are
            // shown in place of a Continue.
            if (!LevelManager.NextLevel())
            {
                PopupEnd.ShowPanel(LevelIndex + 1, _heartsCount);
                ScreenshotPanel.ShowPanel(LevelIndex + 1, _heartsCount);
            }
            else
            {
                LevelIndex++;
                OnLevelEnd.Invoke();
                // Leftover pickups are removed only when some were missed.
                if (!PickupsCollected)
                {
                    PickupSpawner.DespawnPickups();
                }
                // Continue runs two seconds later, after LevelIndex has already advanced.
                Invoke("Continue", 2);
            }
        }

    }

    private void RetryAfterFail()
    {
        Retry();
        VoiceOver.Reset();
    }

    private void UpdateSlide()
    {
        if (_startAnimation) return;
        SledgeAnimator.SetFloat("Velocity", _sledgeRB.velocity.sqrMagnitude);
        // Caps spin to between -100 and 100 each frame.
        _sledgeRB.angularVelocity = Mathf.Clamp(_sledgeRB.angularVelocity, -100, 100);

        if (_isSliding)
        {
            // The run fails if it lasts longer than SlidingTimeoutSec (8 s by default) or the
            // speed drops below 0.015. OnFail, which listens for this event, ends sliding through
            // StopSliding.
            if (Time.time - _timeSlidingBegun > SlidingTimeoutSec || _sledgeRB.velocity.magnitude < 0.015f)
            {
                if (!_isGateEntered)
                {
                    SledEvents.Instance.Raise(new OnFailEvent());
                }
            }
        }
    }

    private void UpdateMouse()
    {
        if (!_drawingFinished) return;
        
        // The launch needs a press followed by a release; a press during pause clears the tap so
        // its release does nothing.
        if (InputManager.GetTap(0).down)
        {
            _screenTapped = true;

            if (PauseController.IsPaused)
            {
                _screenTapped = false;
                return;
            }
        }
        else if (InputManager.GetTap(0).up)
        {
            if (_screenTapped)
            {
                _screenTapped = false;
                
                if (PauseController.IsPaused)
                {
                    _screenTapped = false;
                    return;
                }

                SledgeGo.GetComponent<Rigidbody2D>().isKinematic = false;
                // Converts degrees to radians. With ForceAngle 30 and ForceMagnitude 5, the
                // velocity is (5·cos30°, 5·sin30°) ≈ (4.33, 2.5); with the default angle of 0 it
                // is (5, 0).
                float rad = ForceAngle * Mathf.PI / 180;

                SledgeGo.GetComponent<Rigidbody2D>().velocity = new Vector2(ForceMagnitude * Mathf.Cos(rad), ForceMagnitude * Mathf.Sin(rad));
                // Cleared before OnThrow so later taps in the run are ignored.
                _drawingFinished = false;
                OnThrow();
            }
        }
    }

    private void StopSliding()
    {
        _isSliding = false;
        Camera.main.SendMessage("StopZoomFollowing");
        SledgeAnimator.SetFloat("Velocity", 0);
    }

    private void Reset()
    {
        PathController.Singleton.IsStartEndPointsEnabled = true;
        PathController.Singleton.ClearLine();
        HandFeedback.gameObject.SetActive(false);
        SledgeGo.GetComponent<Rigidbody2D>().isKinematic = true;
        // Puts the sledge back at the spawn point and makes it kinematic, so it stays still until
        // the next launch.
        SledgeGo.transform.position = SledgeSpawnPoint.position;
        SledgeGo.transform.rotation = SledgeSpawnPoint.rotation;
        _isGateEntered = false;
    }

    private void OnPickup(OnPickupEvent e)
    {
        _heartsCount ++;
        HeartCount.text = _heartsCount.ToString();
        // Boosts the current speed, e.g. (4, 0) × 1.25 becomes (5, 0).
        SledgeGo.GetComponent<Rigidbody2D>().velocity *= PickupBoostFactor;
        SledgeAnimator.SetTrigger("PickItem");
        // The sound is skipped while it is already playing, so quick pickups do not restart it.
        if (PickupSound != null && !PickupSound.isPlaying)
            PickupSound.Play();
    }

    private void InitSledgeForAnimation()
    {
        InkManager.Instance.ClearAll();
        InkManager.Instance.SetInk(BrushType.snowSlide);

        _startAnimation = true;
        _animationTime = 0;
        _initPos = SledgeSpawnPoint.position;
        // The intro starts 60 units left of the spawn point.
        _initPos.x -= 60;
        // The end trigger stays off during the intro and is turned back on in OnEndStartAnimation.
        EndGameTrigger.SetActive(false);
        HandFeedback.gameObject.SetActive(false);
    }

    private void UpdateStartAnimation()
    {
        if (!_startAnimation) return;

        SledgeAnimator.SetFloat("Velocity", 1f);
        _animationTime = 1;
        SledgeGo.transform.position = Vector3.Lerp(_initPos, SledgeSpawnPoint.position, _animationTime);
        SledgeGo.transform.rotation = SledgeSpawnPoint.rotation;
        _animationTime += Time.deltaTime * 0.6f;
        if (_animationTime >= 1)
        {
            OnEndStartAnimation();
        }
    }

    private void OnEndStartAnimation()
    {
        _startAnimation = false;
        // Re-arms the end trigger, shows the hand hint on level 0 and then runs SetupLevel, which
        // turns on drawing.
        EndGameTrigger.SetActive(true);
        if (IsTutorial())
        {
            HandFeedback.gameObject.SetActive(true);
        }
        OnLevelSetup.Invoke();
        SetupLevel();
    }

    private void PlayAlmostSound()
    {
        if (AlmostSound != null && !AlmostSound.isPlaying)
            AlmostSound.Play();
    }
}
