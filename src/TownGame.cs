/*
 * One building on the town map, whose state at scene start comes from comparing the town progress
 * with this game's progress. Buildings at or below the town progress are shown and clickable; the
 * next one is clickable and gets highlight particles; later ones stay hidden and unclickable. The
 * building matching newly earned progress fades in, has TownMap fly the camera to it and plays its
 * particles and voice clip. TownMap must call LinkMap in its Awake before Start runs; a tap routed
 * by TownCamera reaches OnTouchUp, which logs the choice and loads the scene.
 */
using UnityEngine;

public class TownGame : MonoBehaviour {
    [SerializeField]
    [SceneSelect]
    private string _sceneToLoad;

    [Space(10)]
    [SerializeField]
    private GameObject _activeParticles;

    [SerializeField]
    private GameObject _completeParticles;

    [SerializeField]
	private SpriteRenderer[] _activeImages;

    private TownMap _townMap;
    private int _townProgress;

    private int _thisGameProgress;

    [SerializeField]
    private AudioClip _voClip;

    [SerializeField]
    private float _timeToPlayVo;

    private AudioSource _audioSource;

    private SpriteRenderer _pen;

    [SerializeField]
    private GalleryType _gameType = GalleryType.None;

    private bool _gameUnlocked = true;

    private void Awake()
    {
        //set all game particles to false
		ReplaceA (0.0f);
        _activeParticles.SetActive(false);
        _completeParticles.SetActive(false);
        if (_voClip != null)
        {
            // Needs an AudioSource on the same object whenever a voice clip is set.
            _audioSource = GetComponent<AudioSource>();
            _audioSource.playOnAwake = false;
            _audioSource.clip = _voClip;
        }
    }

    private void Start()
    {
        _townProgress = AppController.Instance.Profiles.GetProgress();
        _thisGameProgress = PlayerProgress.GetProgress(_gameType);

        bool particleShown = false;
        bool fading = false;

        if (!_gameUnlocked)
        {
            return;
        }

        // Stays off unless one of the progress checks below turns it back on.
        GetComponent<Collider2D>().enabled = false;

        if (PlayerProgress.HasNewProgress())
        {
            // Example: with town progress 3, only the game whose progress is 3 fades in and draws
            // the camera.
            if (_townProgress == _thisGameProgress)
            {
                fading = true;
                StartCoroutine(ShowFade());
                _townMap.MoveCameraToPoint(_thisGameProgress);

                //invoking the finished particles so it will sync with the fade
                Invoke("CompleteParticles", 0.5f);
                if (_audioSource != null)
                {
                    Invoke("PlayAudio", _timeToPlayVo);
                }
            }
        }
        else if (_townProgress == _thisGameProgress - 1)
        {
            // No new progress: the next game to play gets the camera centred on it and its
            // particles at once.
            _townMap.SetCameraOnPoint(transform.position);
            particleShown = true;
            ActivateParticles();
        }

        if (_townProgress >= _thisGameProgress)
        {
            GetComponent<Collider2D>().enabled = true;
            // A building that is fading in keeps the fade's alpha.
            if (!fading)
                ReplaceA(1.0f);
        }
        else if (_townProgress == _thisGameProgress - 1)
        {
            GetComponent<Collider2D>().enabled = true;

            if (!particleShown)
            {
                // Reached when there is new progress and this is the next game: its particles
                // appear after 10 s.
                Invoke("ActivateParticles", 10f);
            }
        }
    }

    private void PlayAudio()
    {
        _audioSource.Play();
    }

    private void ActivateParticles()
    {
        _activeParticles.SetActive(true);
        _pen = _activeParticles.GetComponentInChildren<SpriteRenderer>();
        StartCoroutine(ShowPen());
    }

    /// <summary>
    /// The pen starts transparent, waits 8 s, then fades in by one alpha unit per second and ends
    /// fully opaque.
    /// </summary>
    private System.Collections.IEnumerator ShowPen()
    {
        Color col = Color.white;
        col.a = 0;
        _pen.color = col;

        yield return new WaitForSeconds(8f);

        while (col.a < 1)
        {
            _pen.color = col;
            col.a += Time.deltaTime;
            yield return null;
        }
        _pen.color = Color.white;
    }

    public void LinkMap(TownMap townMap)
    {
        if (townMap != null)
        {
            _townMap = townMap;
        }
        else
        {
            Debug.LogWarning("TownMap is null, please asign the townmap");
        }
    }

    public void OnTouchUp()
    {
        if (!_gameUnlocked)
        {
            //do nothing the games are locked 
        }
        else
        {
            if (!string.IsNullOrEmpty(_sceneToLoad))
            {
                // The label drops these affixes, e.g. "Anim_Sled_Intro" becomes "Sled".
                string gameName = _sceneToLoad.Replace("Anim_", string.Empty).Replace("_Intro", string.Empty);
                
                AppController.Instance.Analytics.LogEvent(
                    new EventHitBuilder()
                        .SetEventCategory("TownMap")
                        .SetEventAction("SelectGame")
                        .SetEventLabel(gameName));

                AppController.Instance.LoadScene(_sceneToLoad);
            }
        }
    }

    //opacity for all active images, hidden when the alpha is zero
	private void ReplaceA(float a)
    {
        if (_activeImages.Length <= 0)
        {
            return;
        }

		// Zero or less deactivates the images; any other alpha reactivates them, tinted white with
		// that alpha.
		if (a <= 0.0f)
        {
			for (int i = 0; i < _activeImages.Length; i++)
            {
				_activeImages[i].gameObject.SetActive(false);
            }
        }
	else
        {
            Color col = Color.white;
            col.a = a;

            for (int i = 0; i < _activeImages.Length; i++)
            {
                if(!_activeImages[i].gameObject.activeSelf)
                {
                    _activeImages[i].gameObject.SetActive(true);
                }
                _activeImages[i].color = col;
            }
        }
    }

    private void CheckLockedState()
    {
    }

    private void CompleteParticles()
    {
        _completeParticles.SetActive(true);
    }

    #region Coroutines

    /// <summary>
    /// Fades the images from 0 to full over 1.5 s, then marks the new progress as seen.
    /// </summary>
    private System.Collections.IEnumerator ShowFade()
    {
        float time = 1.5f;
        float timer = 0.0f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            ReplaceA(timer / time);
            yield return null;
        }
        PlayerProgress.HasSeenNewProgress();
    }

    #endregion Coroutines
}
