/*
 * Runs one round of the snowman stacking game. A tap spawns a small ball at the touch point,
 * holding grows it and drags it while nearby snowballs mark it blocked, and release either drops
 * it or discards it. Snowball callbacks report back through OnEndStacking and OnStackGrow, which
 * update the height in feet, the per-scene highscore, the camera target, the stack angle and the
 * lives. Awake spawns and pins the start ball, Start schedules IntroAnimationEnded to enable
 * input, and GameEnd, reached by losing all lives or by the Snowman's message, shows the end popup
 * either directly or after the end animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SnowmanStacker : AGame
{
  public delegate void VoidDelegate();

  public delegate void EmptyDelegate();
  public static event EmptyDelegate OnUserInput;
  public event EmptyDelegate OnHighscoreBeaten;

  public VoidDelegate OnGameReset;

  public float scaleIncrement = 0.005f;
  public float cameraZoomSpeed = 1.0f;
  public float cameraMoveSpeed = 1.0f;
  /// <summary>
  /// Raised by 15% once, when the stack count reaches 3, and restored from originalAngleToStack on
  /// Reset.
  /// </summary>
  public float angleToStack = 20.0f;
  /// <summary>
  /// Cooldown that applies only after a quick double tap; otherwise DropSnowball sets 0.25 seconds.
  /// </summary>
  public float snowballSpawnCooldown = 1.2f;
  public float destroyMissedBallTime = 0.1f;
  public float maxSnowBallCount = 7.0f;
  public float introAnimationTime = 4.0f;
  public int livesMax = 3;
  public float snowballInFeet = 1.4f;
  public GameObject[] ObjectsToHideOnSwitch;
  public Snowman snowman;
  public GameObject endPopup;
  [Space(10)]
  public ImageNumber EndHeightNumber;
  public SaveCreation ScreenShot;
  public ImageNumber ScreenshotImageNumber;
  private bool _flagForScreenshot = false;
  public Image BackPanel;
  public Sprite HighscorePanelSprite;
  public Sprite YourScorePanelSprite;

  [Space(10)]
  public ImageNumber FeetCounter;
  public UIFeetCounter FeetCounterPanel;

  public float snowballMinSize;
  public float snowballMaxSize;

  public List<GameObject> snowmanBottomPrefabs;
  public List<GameObject> snowmanTorsoPrefabs;
  public List<GameObject> snowmanHeadPrefabs;

  public SnowmanStackerCamera cam;

  public GameObject feetMeterGo;

  public bool playEndgameAnimation = false;

  public EndGameAnimation endgameAni;

  public Transform firstBallSpawnPoint;

  public CanvasGroup FadeScreen;

  public GameObject HSBeatEffect;

  public Transform WarningArrow;

  public bool gameEnded = false;

  public VoiceStacker VoiceStacker;

  public GameObject StartBall;

  private int stackCounter = 0;
  private bool interactionsAvailable = false;
  private GameObject currentSnowball = null;
  private float snowballMaxY = 0;
  private float lastTimeSnowballSpawn = 0;
  private float originalAngleToStack = 0;
  private int lives;
  private float _feet = 0.0f;
  private float lastSnowballSize = 1;
  private int tapsInRow = 0;
  /// <summary>
  /// Despite the name, this holds the seconds since the last spawn, measured at each tap down.
  /// </summary>
  private float lastTapTime = 0;
  private BgManager _bgManager;
  private bool _isBeaten = false;

  private List<Snowball> snowballList = new List<Snowball>();

  private float currentSnowballSpawnCooldown = 1.2f;

	[SerializeField]
	private AudioSource _towerTumbleSound;
	[SerializeField]
	private AudioSource _warningSFX;

	public List<GameObject> livesUIObjects = new List<GameObject>();

  private Vector3 screenToWorldPoint = Vector3.zero;
  private bool isFirstBall = true;
  /// <summary>
  /// False while the held ball overlaps another snowball; release then discards the ball instead of
  /// dropping it.
  /// </summary>
  private bool canSpan = true;
  /// <summary>
  /// Lets the warning sound play once per overlap, until the ball is clear or released.
  /// </summary>
  private bool canPlayWarning = true;

  public float feet
  {
    get { return _feet; }

    set
    {
      _feet = value;
      // The comparison uses the rounded value: with a highscore of 10, setting 10.6 gives 11,
      // which is stored as the new highscore and flags a screenshot. The beaten event fires at
      // most once per round, and only when the old highscore exceeds 1 and this scene's
      // second-game flag is set.
      if (intFeet > highScore)
      {
        if (!_isBeaten && highScore > 1 && ReadIsSecondGame())
        {
          OnHighscoreBeaten();
          _isBeaten = true;
        }
        _flagForScreenshot = true;
        highScore = intFeet;
      }
    }
  }

  public int intFeet
  {
    get { return Mathf.RoundToInt(_feet); }
  }

  public int highScore
  {
    get
    {
      // Scene 0 uses HighscoreStacker; any other scene uses HighscoreStacker2 of the current
      // profile.
      return _bgManager.ChoosedScene == 0 ? AppController.Instance.Profiles.GetCurrentProfile().HighscoreStacker : AppController.Instance.Profiles.GetCurrentProfile().HighscoreStacker2;
    }
    set
    {
      if (_bgManager.ChoosedScene == 0)
      {
        AppController.Instance.Profiles.GetCurrentProfile().HighscoreStacker = Mathf.RoundToInt(value);
      }
      else
      {
        AppController.Instance.Profiles.GetCurrentProfile().HighscoreStacker2 = Mathf.RoundToInt(value);
      }
    }
  }

  public int StackCounter
  {
    get { return stackCounter; }
  }

  #region Events
  /// <summary>
  /// Reports the stack's new top height; it overwrites feet with yHeight, whereas OnEndStacking
  /// adds to it.
  /// </summary>
  public void OnStackGrow(float yHeight)
  {
    snowballMaxY = yHeight;
    stackCounter++;
    // The camera target rises to stay 0.5 above the top: a top at 8 with the camera at 7 adds 1.5
    // upward.
    if (snowballMaxY + 0.5f > cam.transform.position.y)
    {
      cam.AddTargetPos(new Vector3(0, snowballMaxY + 0.5f - cam.transform.position.y, 0));
    }

    // Equality makes the 15% harder angle apply once per round, so 20 becomes 23.
    if (stackCounter == 3)
    {
      angleToStack += 0.15f * angleToStack;
    }

		if (stackCounter >= 6 && !_towerTumbleSound.isPlaying)
		{
			_towerTumbleSound.Play();
		}

    cam.IncreaseXAmplitude();

    feet = yHeight;
    FeetCounter.Value = (int)feet;
    // Past the limit, the oldest ball at index 0 is taken out of snowman.snowballs and handed to
    // OnWrongSpawn with no delay.
    if (snowman.snowballs.Count > maxSnowBallCount)
    {

      GameObject go = snowman.snowballs[0];

      snowman.snowballs.Remove(go);
      go.GetComponent<Snowball>().OnWrongSpawn(0);
    }
  }

  public void OnLiveLose()
  {

    SFXManager.CallOnLifeLoosed(this);

    SetLives(lives - 1);
    VoiceStacker.BallFall();
    if (lives <= 0)
    {

      GameEnd();
    }
  }

  public void OnEndStacking(Snowball sb)
  {
    // A drop counts as wrong when the snowman has balls, at least one tracked ball has landed,
    // input is enabled and this is not the start ball; such a ball is untagged, removed after
    // destroyMissedBallTime and costs a life.
    if (snowman.SnowballCount() > 0 && GetLandedSnowballsCount() > 0 && interactionsAvailable && !isFirstBall)
    {
      //WrongSpawn
      sb.SetTag("Untagged");
      sb.OnWrongSpawn(destroyMissedBallTime);
      OnLiveLose();
    }
    else if (!snowman.IsDestroyed())
    { //Good Spawn
      // Otherwise, unless the snowman is destroyed, the ball joins the stack and adds
      // snowballInFeet times its relative size, so 1.4 × 0.5 adds 0.7 feet.
      sb.inStack = true;
      stackCounter = 1; //For ensuring that the first ball always produces camera movement
      feet += snowballInFeet * lastSnowballSize;
      snowman.AddSnowball(sb.gameObject);
      FeetCounter.Value = (int)feet;
    }
    // Cleared on either branch, so only the first report after firstBall bypasses the wrong-spawn
    // check.
    isFirstBall = false;
  }

  public void OnButtonPressedRetry()
  {
    Reset();
  }

  public void OnButtonPressedMainMenu()
  {
    ToMainMenu();
  }

  #endregion

  #region Monobehaviour
  /// <summary>
  /// Detaches from the static camera event, which would otherwise keep calling this destroyed
  /// instance.
  /// </summary>
  void OnDestroy()
  {
    OnHighscoreBeaten -= OnHighscore;
    SnowmanStackerCamera.OnCameraResetted -= OnCameraResetted;
  }

  private void Awake()
  {
    // Looked up first because highScore and ReadIsSecondGame, used by SetFirstGamePlayed below,
    // read ChoosedScene from it.
    _bgManager = GameObject.FindGameObjectWithTag("BgManager").GetComponent<BgManager>();
    FadeScreen.alpha = 1;
    this.StartCoroutine(firstBall());
    originalAngleToStack = angleToStack;
    OnHighscoreBeaten += OnHighscore;

    SetFirstGamePlayed();
  }
  private void Start()
  {
    FadeScreen.gameObject.SetActive(true);
    this.StartCoroutine(startFadeIn());
    lastTimeSnowballSpawn = 0;
    SetLives(livesMax);
    Invoke("IntroAnimationEnded", introAnimationTime);
    SnowmanStackerCamera.OnCameraResetted += OnCameraResetted;

    // Start VoiceOver
    VoiceStacker.StartGame();
  }

  private void Update()
  {
    if (!interactionsAvailable)
    {
      return;
    }

    inputController();
  }

  /// <summary>
  /// Called on both pause and resume, since state is ignored; the held ball is dropped either way.
  /// </summary>
  private void OnApplicationPause(bool state)
  {
    DropSnowball();
  }

  #endregion

  #region NewHighscoreFIrstTime

  /// <summary>
  /// Sets the second-game flag at round start when a highscore above 1 already exists. With a
  /// highscore of 0 and no flag yet, beating it this round fires no effect; next round, a highscore
  /// of 5 sets the flag.
  /// </summary>
  private void SetFirstGamePlayed()
  {
    if (highScore > 1)
      WriteIsSecondGame();
  }

  private bool ReadIsSecondGame()
  {
    if (_bgManager.ChoosedScene == 0)
    {
      return PlayerPrefs.GetInt("IsSecondGame0", 0) != 0;
    }
    return PlayerPrefs.GetInt("IsSecondGame1", 0) != 0;
  }

  private void WriteIsSecondGame()
  {
    PlayerPrefs.SetInt(_bgManager.ChoosedScene == 0 ? "IsSecondGame0" : "IsSecondGame1", 1);
  }

  #endregion

  #region Interaction with world/snowball/Snowman

  /// <summary>
  /// Blocks the tap while paused or over UI: the editor checks the mouse pointer, and devices check
  /// each active touch's finger id.
  /// </summary>
  private bool CanContinue()
  {
    if (PauseController.IsPaused)
      return false;

    if (Application.isEditor)
    {
      if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
      {
        return false;
      }
    }
    else if (Input.touchCount > 0)
    {

      for (int i = 0; i < Input.touchCount; i++)
      {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
        {
          return false;
        }
      }
    }
    return true;
  }

  private void inputController()
  {
    Tap tap = InputManager.GetTap();
    Vector3 point = tap.position;
    point.z = -Camera.main.transform.position.z;
    screenToWorldPoint = Helper.GetScreenToWorldPoint(Camera.main, point, 0);
    if (tap.down)
    { //GetTouchDown

      if (!CanContinue())
        return;

      SFXManager.CallOnScreenTouched(this);

      if (OnUserInput != null)
        OnUserInput();

      // Spawning needs more time since the last spawn than the current cooldown; 0.3 s passes a
      // 0.25 s cooldown but not a 1.2 s one.
      lastTapTime = Time.time - lastTimeSnowballSpawn;
      if (lastTapTime > currentSnowballSpawnCooldown)
      {
        currentSnowball = Instantiate(GetSnowmanPartPrefab(), screenToWorldPoint, Quaternion.identity) as GameObject;
        currentSnowball.transform.localScale = new Vector3(snowballMinSize, snowballMinSize, 1);
        currentSnowball.name = "Snowball " + snowballList.Count;
        // Each ball reserves four sorting slots above the previous one: index 2 gets 13 and index
        // 3 gets 17.
        currentSnowball.GetComponent<SpriteSorter>().SetSortingOrder(snowballList.Count * 4 + 5); // for ball, nose, top eye, bottom eye
        lastTimeSnowballSpawn = Time.time;

        Snowball snowballInteraction = currentSnowball.GetComponent<Snowball>();
        if (snowballInteraction != null)
        {
          snowballInteraction.SetOrder(snowballList.Count);
        }

        // At this point the list holds only the start ball, so this is the player's first own
        // ball.
        if (snowballList.Count == 1)
          VoiceStacker.FirstBall();
        snowballList.Add(currentSnowball.GetComponent<Snowball>());
      }
    }

    if (tap.press)
    { //GetTouch
      Vector2 point2D = (Vector2)screenToWorldPoint;
      if (currentSnowball != null)
      {
        JellySprite jellyInteraction = currentSnowball.GetComponent<JellySprite>();

        if (currentSnowball.transform.localScale.x + scaleIncrement <= snowballMaxSize)
        {
          Vector3 currentScale = currentSnowball.transform.localScale;
          // Jelly balls are scaled by a ratio to their current size: going from 0.5 to 0.505 is a
          // factor of 1.01.
          float scale = (currentScale.x + scaleIncrement) / currentScale.x;
          if (jellyInteraction != null)
            jellyInteraction.Scale(scale);
          else
            currentSnowball.transform.localScale = new Vector3(currentScale.x + scaleIncrement * (_feet / 2), currentScale.y + scaleIncrement * (_feet / 2), currentScale.z);
        }

        if (jellyInteraction != null)
        {
          jellyInteraction.SetPosition(new Vector3(point2D.x, point2D.y, 0f));
        }
        else
        {
          currentSnowball.transform.position = (Vector2)point2D;
        }

        Collider2D[] arroundObjects = Physics2D.OverlapCircleAll(currentSnowball.transform.position, currentSnowball.transform.localScale.x * 2.5f);

        canSpan = true;
        for (int i = 0; i < arroundObjects.Length; i++)
        {
          if (arroundObjects[i].gameObject.CompareTag("Snowball"))
          {
            // Colliders whose object name contains the held ball's name are treated as the held
            // ball itself and skipped.
            if (arroundObjects[i].gameObject.name.Contains(currentSnowball.name))
              continue;
            if (canPlayWarning)
            {
              canPlayWarning = false;
              _warningSFX.Play();
            }
            currentSnowball.GetComponent<Renderer>().material.color = Color.red;
            if (WarningArrow.gameObject.activeSelf == false)
              WarningArrow.gameObject.SetActive(true);
            WarningArrow.position = currentSnowball.transform.position + new Vector3(0f, 3f, 0f);
            canSpan = false;
            break;
          }
        }
        if (canSpan)
        {
          canPlayWarning = true;
          currentSnowball.GetComponent<Snowball>().SetCanSpawn(true);
          currentSnowball.GetComponent<Renderer>().material.color = Color.white;
          if (WarningArrow.gameObject.activeSelf == true)
            WarningArrow.gameObject.SetActive(false);
        }
      }
    }

    if (tap.up)
    { //GetTouchUp
      if (!CanContinue())
        return;


      if (canSpan)
      {
        DropSnowball();
      }
      else
      {
        if (currentSnowball != null)
        {
          // A ball that is still red on release is discarded after 0.1 s, and the warning is
          // re-armed.
          if (currentSnowball.GetComponent<Renderer>().material.color == Color.red)
          {
            canPlayWarning = true;
            Snowball snow = currentSnowball.GetComponent<Snowball>();
            if ((bool)snow)
              snow.OnWrongSpawn(0.1f);
            if (WarningArrow.gameObject.activeSelf == true)
              WarningArrow.gameObject.SetActive(false);
          }
          currentSnowball.GetComponent<Renderer>().material.color = Color.white;
        }
      }

      SFXManager.CallOnDroppedBall(this);
    }
  }
  #endregion

  private void OnHighscore()
  {
    MakeHigscoreBeatingEffect();
  }


  void MakeHigscoreBeatingEffect()
  {
    Vector3 worldPoint = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    worldPoint = cam.Camera.ScreenToWorldPoint(worldPoint);
    worldPoint.z = -10;

    GameObject effect = Instantiate(HSBeatEffect, worldPoint, Quaternion.identity) as GameObject;
    effect.GetComponent<ParticleSystem>().Play();
  }

  /// <summary>
  /// Spawns a new ball
  /// </summary>

  IEnumerator firstBall()
  {
    // Waits for the end of the frame, resets the camera, and spawns the start ball at full size on
    // the spawn point, adding it to the snowman itself. One frame later it drops the ball and pins
    // it kinematic at the spawn point.
    isFirstBall = true;
    yield return new WaitForEndOfFrame();
    screenToWorldPoint = firstBallSpawnPoint.position;
    cam.Reset();
    currentSnowball = Instantiate(StartBall, screenToWorldPoint, Quaternion.identity) as GameObject;
    currentSnowball.transform.localScale = new Vector3(snowballMaxSize, snowballMaxSize, 1);
    currentSnowball.name = "Snowball " + snowballList.Count;
    currentSnowball.GetComponent<SpriteSorter>().SetSortingOrder(5);
    if (snowballList.Count == 0)
    {
      currentSnowball.GetComponent<Snowball>().IsFirstBall = true;
    }
    else
    {
      currentSnowball.GetComponent<Snowball>().IsFirstBall = false;
    }
    JellySprite currentJellySprite = currentSnowball.GetComponent<JellySprite>();

    Snowball snowballScript = currentSnowball.GetComponent<Snowball>();
    if (snowballScript != null)
    {
      snowballScript.SetOrder(snowballList.Count);
    }

    snowballList.Add(currentSnowball.GetComponent<Snowball>());

    snowman.AddSnowball(currentSnowball);
    yield return new WaitForEndOfFrame();
    DropSnowball();
    currentJellySprite.SetKinematic(true, false);
    currentJellySprite.SetPosition(firstBallSpawnPoint.position, false);

    ActivateEndPopup(false);

  }

  IEnumerator startFadeIn()
  {
    // Each pass moves alpha a deltaTime fraction of the way to 0, so 1 becomes 0.984 at 0.016 s,
    // and chains a new coroutine until alpha is at most 0.005.
    FadeScreen.alpha = Mathf.Lerp(FadeScreen.alpha, 0.0f, Time.deltaTime);
    yield return new WaitForSeconds(0.0f);
    if (FadeScreen.alpha > 0.005f)
    {
      this.StartCoroutine(startFadeIn());
    }
    else
    {
      FadeScreen.alpha = 0;
      this.StopCoroutine(startFadeIn());
    }
    FadeScreen.blocksRaycasts = false;

    yield return true;
  }

  /*
  * Drops actual ball, kills it's kinematic behaviour.
  * Ball is destroyed if it cannot be spawned
  */
  void DropSnowball()
  {
    if (currentSnowball != null)
    {
      // A scale of 0.6 against a maximum of 1.2 gives 0.5, which is used for feet and the end
      // animation.
      lastSnowballSize = currentSnowball.transform.localScale.x / snowballMaxSize;
      bool canSpawn = currentSnowball.GetComponent<Snowball>().canSpawn;

      if ((bool)currentSnowball.GetComponent<JellySprite>())
      {
        // Mass is twice the scale, capped at 1: a scale of 0.3 gives 0.6, and 0.6 or more gives 1.
        currentSnowball.GetComponent<JellySprite>().m_Mass = Mathf.Min(currentSnowball.transform.localScale.x * 2f, 1f);
      }
      else
      {
        currentSnowball.GetComponent<Rigidbody2D>().mass = Mathf.Min(currentSnowball.transform.localScale.x * 2f, 1f);
        currentSnowball.GetComponent<Rigidbody2D>().isKinematic = false;
      }
      if (canSpawn)
      {
        currentSnowball.GetComponent<Snowball>().OnSpawn();
        // Count is 1 only when the start ball is the sole entry, which is the drop made by
        // firstBall.
        if (snowballList.Count == 1)
        {
          cam.ToggleXDirection();
        }
        lastTimeSnowballSpawn = Time.time;
      }
      else
      {
        DestroyImmediate(currentSnowball);
      }
      tapsInRow++;
      // From the second drop on, if the last tap came under 0.3 s after the previous spawn, the
      // long cooldown applies and the count restarts; every other drop sets 0.25 s.
      if (tapsInRow >= 2 && lastTapTime < 0.3f)
      {
        tapsInRow = 0;
        currentSnowballSpawnCooldown = snowballSpawnCooldown;
      }
      else
      {
        currentSnowballSpawnCooldown = 0.25f;
      }
      currentSnowball = null;
    }
    CancelInvoke("DropSnowball");
  }

  void IntroAnimationEnded()
  {
    foreach (GameObject ObjectToHide in ObjectsToHideOnSwitch)
    {
      ObjectToHide.SetActive(false);
    }

    GameObject SnowStackerScene = GameObject.Find("SnowStackerScene");
    Transform[] grainsBackground = SnowStackerScene.transform.FindChild("Background").transform.Cast<Transform>().Where(c => c.gameObject.tag == "Grain").ToArray();
    for (int i = 0; i < grainsBackground.Length; i++)
    {
      grainsBackground[i].gameObject.SetActive(false);
    }
    GameObject.Find("SnowStackerScene").transform.parent = cam.transform.FindChild("Objects");
    interactionsAvailable = true;
    feetMeterGo.SetActive(true);
  }

  void SetLives(int val)
  {
    lives = val;
    for (int i = 0; i < livesUIObjects.Count; i++)
    {
      if (i < val)
      {
        livesUIObjects[i].SetActive(true);
      }
      else
      {
        livesUIObjects[i].SetActive(false);
      }
    }
  }

  void Reset()
  {
    VoiceStacker.Reset();
    gameEnded = false;
    angleToStack = originalAngleToStack;
    stackCounter = 0;
    feet = 0;
    interactionsAvailable = true;
    // Balls are destroyed before the snowman's lists are cleared and its destroyed flag is lifted;
    // firstBall then spawns a fresh start ball.
    ClearSnowballs();
    snowman.Clear();
    _isBeaten = false;
    FadeScreen.alpha = 1;
    StartCoroutine(startFadeIn());
    StartCoroutine(firstBall());
    // Runs after the last round may have raised the highscore, so a score above 1 now sets the
    // second-game flag.
    SetFirstGamePlayed();
    SetLives(livesMax);
    FeetCounter.Value = (0);
    currentSnowballSpawnCooldown = 0.25f;
    tapsInRow = 0;
    feetMeterGo.SetActive(true);
    cam.ssBg.BlockUpdate = false;
    FeetCounterPanel.reset();
    if (OnGameReset != null)
    {
      OnGameReset();
    }
  }

  void GameEnd()
  {
    // Reached from OnLiveLose or through the Snowman's SendMessage; setting snowman.destroyed
    // stops its Update and makes a later DestroySnowman return without sending the message again.
    gameEnded = true;
    SetLives(0);
    snowman.destroyed = true;
    interactionsAvailable = false;
    EndHeightNumber.Value = (intFeet);
    feetMeterGo.SetActive(false);
    cam.snow.SetActive(false);

    // With the end animation, the popup waits for OnEndgameAnimationDone; without it, the popup
    // shows at once and no screenshot is taken.
    if (playEndgameAnimation)
    {
      cam.BackToOriginalPos();
      cam.ssBg.Reverse();
      cam.ssBg.BlockUpdate = true;
      // Removed first, so the handler runs once however many games were played.
      endgameAni.OnDone -= OnEndgameAnimationDone;
      endgameAni.OnDone += OnEndgameAnimationDone;
      endgameAni.Init(stackCounter, this, lastSnowballSize);
    }
    else
    {
      ActivateEndPopup(true);
      cam.snow.SetActive(true);
    }
    if (_towerTumbleSound.isPlaying)
    {
      _towerTumbleSound.Stop();
    }
  }

  void OnEndgameAnimationDone()
  {
    cam.ssBg.Reset();
    ActivateEndPopup(true);
    cam.snow.SetActive(true);
    // A screenshot is taken only after a new highscore, 0.65 s after the popup appears.
    if (_flagForScreenshot)
      Invoke("TakeScreenshot", 0.65f);
  }

  void TakeScreenshot()
  {
    ScreenshotImageNumber.Value = intFeet;
    ScreenShot.TakeScreenshot();
    // Cleared afterwards, so the next popup uses the normal score panel unless the highscore is
    // beaten again.
    _flagForScreenshot = false;
  }

  private void OnCameraResetted()
  {
  }

  void ActivateEndPopup(bool active)
  {
    if (active)
    {
      BackPanel.sprite = _flagForScreenshot ? HighscorePanelSprite : YourScorePanelSprite;
    }
    endPopup.SetActive(active);
  }

  void ClearSnowballs()
  {
    for (int i = 0; i < snowballList.Count; i++)
    {
      // Destroyed balls compare equal to null in Unity and are skipped.
      if (snowballList[i] != null)
      {
        Destroy(snowballList[i].gameObject);
      }
    }
    snowballList.Clear();
  }

  int GetLandedSnowballsCount()
  {
    int count = 0;
    for (int i = 0; i < snowballList.Count; i++)
    {
      if (snowballList[i].Landed)
      {
        count++;
      }
    }
    return count;
  }

  GameObject GetSnowmanPartPrefab()
  {
    // Parts cycle bottom, torso, head by index + 1: after the start ball (count 1) comes a torso,
    // then a head at count 2, then a bottom at count 3.
    int snowmanSegmentIndex = snowballList.Count + 1; // +1 for next
    if (snowmanSegmentIndex % 3 == 0)
    {
      return snowmanHeadPrefabs[Random.Range(0, snowmanHeadPrefabs.Count)];
    }
    else if ((snowmanSegmentIndex + 1) % 3 == 0)
    {
      return snowmanTorsoPrefabs[Random.Range(0, snowmanTorsoPrefabs.Count)];
    }
    else
    {
      return snowmanBottomPrefabs[Random.Range(0, snowmanBottomPrefabs.Count)];
    }
  }
}
