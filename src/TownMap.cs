/*
 * Ties the town map scene together: Awake hides the badge and hands the map to every TownGame,
 * whose Start may then call back into MoveCameraToPoint or SetCameraOnPoint. Start picks the
 * opening music from the latest badge, shows the pinboard button only when the game is unlocked,
 * and shows a new badge half a second later. Camera moves are delegated to TownCamera with
 * per-game delays and durations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TownMap : MonoBehaviour
{
    //camera movement, raycast positions and extents.
    public TownCamera _camera;

    //the games that are attatched to the town map
    [SerializeField]
    private TownGame[] _games;

    [SerializeField]
    private TownBadge _townBadge;

    [SerializeField]
    private Button _pinboardButton;

    [SerializeField]
    private SpecialBadge _bookBadge;

    [SerializeField]
    private SpecialBadge _arBadge;

    [Header("Audio Clips")]
    [SerializeField]
    private AudioClip _firstTimeClip;

    [SerializeField]
    private AudioClip _finishedClip;

    [SerializeField]
    private AudioClip _normalClip;

    [SerializeField]
    private AudioClip _mainClip;

    [SerializeField]
    private AudioClip _carolClip;

    private void Awake()
    {
        _townBadge.gameObject.SetActive(false);

        //link this map to all games so they dont need the reference anymore
        for (int i = 0; i < _games.Length; i++)
        {
            // Runs in Awake so every game has the map before its own Start uses it.
            _games[i].LinkMap(this);
        }
    }

    private void Start()
    {
        // Each branch crossfades into _mainClip over 2 s, opening with a clip chosen by the latest
        // badge.
        switch (PlayerProgress.GetLatestBadge())
        {
            case GalleryType.LetterWriter:
                //play firsttime
                AppController.Instance.MusicManager.Crossfade(_firstTimeClip, _mainClip, 2f);

                break;

            case GalleryType.SledRacer:
                //this is the finished game clip
                AppController.Instance.MusicManager.Crossfade(_finishedClip, _mainClip, 2f);
                AppController.Instance.MusicManager.Crossfade(_finishedClip, _mainClip, 2f);
                break;

            default:
                //play normal
                AppController.Instance.MusicManager.Crossfade(_normalClip, _mainClip, 2f);
                break;
        }

        _pinboardButton.gameObject.SetActive(AppController.Instance.Profiles.IsGameUnlocked());

        // A badge shows only for an unlocked game with a new badge.
        if (AppController.Instance.Profiles.IsGameUnlocked() && PlayerProgress.HasNewBadge(0))
        {
            GalleryType type = PlayerProgress.GetLatestBadge();
            if (type != GalleryType.None)
            {
                ShowBadge(type);
            }
        }
    }

    public void MoveCameraToPoint(int progress)
    {
        if (progress == 7)
        {
            // At progress 7 the camera also zooms toward size 20 after 3 s over 4 s; TownCamera
            // clamps this to its _maxZoom.
            _camera.Zoom(3f, 4f, 20f);
        }

        // Each move starts at the previous game's position, so progress must be at least 1; values
        // at or beyond the game count move nothing.
        if (progress < _games.Length)
        {
            switch (progress)
            {
                case (int) GalleryType.CarolWriter:
                    // This game travels via the world origin with a 0.5 s stop there; the other
                    // cases pan straight after waiting 7.5 to 11 s.
                    _camera.MoveFromToPoint(_games[progress - 1].transform.position, _games[progress].transform.position, 7.5f, 0.5f);
                    break;
                case (int) GalleryType.OrnamentDesignApp:
                    _camera.MoveCameraFromToPoint(_games[progress - 1].transform.position, _games[progress].transform.position, 11f, 2f);
                    // Also shows a special badge; the pan still waits its 11 s.
                    _bookBadge.Show();

                    break;
                case (int) GalleryType.NewSchoolGame:
                    _camera.MoveCameraFromToPoint(_games[progress - 1].transform.position, _games[progress].transform.position, 11f, 2.5f);
                    _arBadge.Show();
                    break;
                case (int) GalleryType.OrnamentPaintApp:
                    _camera.MoveCameraFromToPoint(_games[progress - 1].transform.position, _games[progress].transform.position, 10f, 2.5f);
                    break;
                default:
                    _camera.MoveCameraFromToPoint(_games[progress - 1].transform.position, _games[progress].transform.position, 7.5f, 2f);
                    break;
            }
        }
    }

    public void SetCameraOnPoint(Vector3 point)
    {
        _camera.SetToPoint(point);
    }

    private void ShowBadge(GalleryType type)
    {
        StartCoroutine(InvokeBadge(0.5f, type));
        // Marked seen right away, though the badge appears 0.5 s later.
        PlayerProgress.HasSeenBadge(type, 1);
    }

    private IEnumerator InvokeBadge(float waitTime, GalleryType type)
    {
        yield return new WaitForSeconds(waitTime);
        _townBadge.ShowBadge(type);
    }
}
