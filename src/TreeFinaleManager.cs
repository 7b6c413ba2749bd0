/*
 * Runs the tree-decorating round. Each frame it reads the first tap and hit-tests it against 2D
 * colliders, and the result either scores a decoration or costs a life. Lives, score and the tap
 * counter live here and are mirrored to the health bar. The tree generator gets DecLive as a
 * callback, so pieces it judges missed also cost a life. At zero lives the round blocks input,
 * shows final scores, saves a new tree highscore with a screenshot and stops the camera, and
 * Restart resets every collaborator for another round.
 */
using UnityEngine;

public class TreeFinaleManager : MonoBehaviour
{
    /// <summary>
    /// Signature of the life-loss callback handed to the tree generator.
    /// </summary>
    public delegate void OnDecLive();


    public HealthBar            HealthBar;
    public GameSettings         GameSettings;
    public TreeFinaleCamera     Camera;
    public TreeGenerator        TreeGenerator;
    public Decoration           Decorations;
    public GameOverScreen       GameOverScreen;
    public TreeFx               TreeFX ;
    public ImageNumber          ScreenshotScore;
    public ImageNumber          EndScreenScore;
    public SaveCreation         ScreenShot;
    

    /// <summary>
    /// Good taps since the last camera speed-up; set back to zero each time the speed rises.
    /// </summary>
    private int                 _tapCount;
    private int                 _score;
    private int                 _countLives;
    /// <summary>
    /// Set by GameOver and cleared by Restart; while true, UpdateMouse ignores all input.
    /// </summary>
    private bool                _gameOver;


    /// <summary>
    /// Unlike StartGame, this resets the existing decorations, tree pieces and camera instead of
    /// creating them, then re-applies the initial camera speed and hides the game-over screen.
    /// </summary>
    public void Restart()
    {
        _gameOver = false;

        Decorations.Reset();
        TreeGenerator.Reset();
        Camera.Reset();
        Camera.Init(GameSettings.CameraInitSpeed);
       
        _tapCount       = 0;
        _score          = 0;
        _countLives     = GameSettings.InitCountLives;

        HealthBar.UpdateHealth(_countLives);
        HealthBar.UpdateScore(_score);

        GameOverScreen.Hide();
    }

    private void Start()
    {
        StartGame();
    }

    private void Update()
    {
        UpdateMouse();
    }

    public void ToMainMenu()
    {
        AppController.Instance.LoadScene("Anim_TreeDecorator_Outro");
    }

    private void StartGame()
    {
        Camera.Init(GameSettings.CameraInitSpeed);
        TreeGenerator.Init(Camera, DecLive);

        _tapCount = 0;
        _score = 0;
        _countLives = GameSettings.InitCountLives;
  
        HealthBar.UpdateScore(_score);
    }

    private void UpdateMouse()
    {
        if (_gameOver)
            return;

        Tap p = InputManager.GetTap(0);
        if (p.down)
        {
            // Converts the tap to world space through the game camera so the ray lines up with the
            // 2D colliders.
            Vector3 mousePosition2D = Camera.Camera.ScreenToWorldPoint(p.position);

            // A zero-direction ray works as a point test, hitting only a collider lying under the
            // tap.
            RaycastHit2D hit = Physics2D.Raycast(mousePosition2D, Vector2.zero);

            if (hit.collider != null)
            {
                var hitGObj = hit.collider.gameObject;
                // The object is hidden before its kind is checked, so one tap uses up a good or a
                // bad slot alike.
                hitGObj.SetActive(false);

                    if (hitGObj.GetComponent<DecorationHolder>().isGood)
                    {
                        // A good slot places the decoration at the slot's own position, while the
                        // effect plays at the tap point.
                        PutDecoration(hitGObj.transform.position);
                        TreeFX.PlayFX(mousePosition2D);
                        TreeGenerator.TreeTutorial.StopTutorial();
                        SFXManager.CallOnDroppedBall(this);
                    }
                     else
                        DecLive();
                }
            }
       
    }

    private void PutDecoration(Vector3 pos)
    {
        _tapCount++;

        // Example: with IncreaseEveryNumTap at 5, the fifth good tap raises camera speed and
        // restarts the count, so speed steps up every five good taps.
        if (_tapCount >= GameSettings.IncreaseEveryNumTap)
        {
            Camera.IncreaseSpeed(GameSettings.CameraSpeedInscrease);
            _tapCount = 0;
        }

        _score += GameSettings.ScoreForTap;

        HealthBar.UpdateScore(_score);

        Decorations.PutDecoration(pos);
    }

    private void DecLive()
    {
        _countLives--;
        
        HealthBar.UpdateHealth(_countLives);
        SFXManager.CallOnStackedBall(this);

        // Uses <= so a life count already at or below zero still ends the round.
        if (_countLives <= 0)
        {
            GameOver();
        }
    }

    private void GameOver()
    {
        _gameOver = true;
        
        GameOverScreen.Show(_score);
        EndScreenScore.Value      = _score;
        ScreenshotScore.Value     = _score;

        // Only a strictly higher score replaces the profile highscore, then saves the profile and
        // takes a screenshot; ties and lower scores save nothing.
        if (AppController.Instance.Profiles.GetCurrentProfile().HighscoreTree < _score)
        {
            AppController.Instance.Profiles.GetCurrentProfile().HighscoreTree = _score;
            AppController.Instance.Profiles.SaveProfile(-1);
            ScreenShot.TakeScreenshot(-1);
        }
        Camera.Stop();
    }
}
