/*
 * Drives a letter that bobs in place, can be dragged, and is sent by flinging it. A release after
 * fast enough movement tweens it off screen, plays the star sound and magic particles while the
 * volumes fade, logs an analytics event and loads one of two scenes. The scene depends on whether
 * the SnowFlakeMaker badge was held at Awake. A slower release springs the letter back to its
 * start position. Update records the per-frame movement that OnPointerUp uses to tell a fling from
 * a drop.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class SendLetter : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    private delegate void Callback();

    [SerializeField]
    [SceneSelect]
    private string _firstTimeScene;
    [SerializeField]
    [SceneSelect]
    private string _nextTimeScene;

    [SerializeField]
    [Space(10)]
    private float _frequency;
    [SerializeField]
    private float _amplitude;

    [SerializeField]
    private AnimationCurve _animationCurve;

    [SerializeField]
    private ParticleSystem _particles;
    [SerializeField]
    private ParticleSystem _magicSystem;

    [SerializeField]
    private AudioSource _voiceOver;

    [SerializeField]
    private AudioClip _swipeSound;
    [SerializeField]
    private AudioClip _starSound;

    private Vector3 _prevPosition = Vector3.zero;
    private Vector3 _deltaPosition = Vector3.zero;

    private Vector3 _defaulPosition;

    private Coroutine tween;

    private AudioSource _audioSource;

    private bool _canDrag = true;
    private bool _update = true;

    private bool _firstTime;

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _defaulPosition = transform.localPosition;
        // Read once, so the scene choice reflects the badge state when the letter was created.
        _firstTime = !AppController.Instance.Profiles.HasBadge(GalleryType.SnowFlakeMaker);
    }
	
	void Update()
    {
        // Measured before the _update check, so movement is still tracked while dragging, when
        // bobbing is off.
        _deltaPosition = transform.localPosition - _prevPosition;
        _prevPosition = transform.localPosition;

        if (!_update)
        {
            return;
        }

        // Adds this frame's change in the sine rather than the sine itself, so the offset from the
        // start stays at amplitude times sin(2π·frequency·t) without drifting. Example: a
        // frequency of 0.5 and an amplitude of 10 bob the letter ±10 units along its up axis every
        // 2 seconds.
        transform.position += _amplitude * (Mathf.Sin(2 * Mathf.PI * _frequency * Time.time) - Mathf.Sin(2 * Mathf.PI * _frequency * (Time.time - Time.deltaTime))) * transform.up;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_canDrag)
        {
            return;
        }
        // Bobbing is switched off so it does not fight the pointer.
        _update = false;
        // The position is the pointer's displacement since the press, applied in local space.
        transform.localPosition = eventData.position - eventData.pressPosition;
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        // The Manhattan length of last frame's move: a move of (15, 10) gives 25, which is over
        // the threshold of 20, so the letter flies.
        var deltaPos = Mathf.Abs(_deltaPosition.y) + Mathf.Abs(_deltaPosition.x);
        if (deltaPos > 20 && tween == null)
        {
            // Stored in tween, so a release while it flies starts neither a second send nor the
            // spring-back.
            tween = StartCoroutine(Tween(transform.localPosition, transform.localPosition + _deltaPosition.normalized * 2160, 0.6f, OnTweenComplete));
            _audioSource.clip = _swipeSound;
            _audioSource.loop = false;
            _audioSource.Play();
        }
        else
        {
            if (tween == null)
            {
                // The press started the particles and the looping star sound, so a drop stops
                // both.
                _particles.emissionRate = 0;
                _audioSource.Stop();
                // A second release while a tween runs just restores dragging.
                tween = StartCoroutine(Tween(transform.localPosition, _defaulPosition, 0.3f));
            }
            _canDrag = true;
            _update = true;
        }
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        _particles.emissionRate = 25;
        _audioSource.clip = _starSound;
        _audioSource.loop = true;
        _audioSource.Play();
    }

    void OnTweenComplete()
    {
        var hitEvent = new EventHitBuilder().SetEventCategory("SantaLetter").SetEventAction("SwipeToSend");
        AppController.Instance.Analytics.LogEvent(hitEvent);
        AppController.Instance.LoadScene(_firstTime ? _firstTimeScene : _nextTimeScene);
    }

    IEnumerator Tween(Vector3 _from, Vector3 _target, float time, Callback callback = null)
    {
        float timer = 0, progress = 0, curveProgress = 0;
        while (progress < 1)
        {
            timer += Time.deltaTime;
            progress = timer / time;
            // Clamping to 1 makes the last frame land exactly on the curve's end value. Example: a
            // time of 0.6 with 0.25-second frames gives progress 0.42, then 0.83, then 1.
            if (progress > 1)
            {
                progress = 1;
            }
            curveProgress = _animationCurve.Evaluate(progress);
            transform.localPosition = Vector3.Lerp(_from, _target, curveProgress);
            yield return 1;
        }

        // Cleared as soon as the movement ends, before the fade below.
        tween = null;

        // Only the fling passes a callback, so the spring-back ends here.
        if (callback != null)
        {
            _audioSource.clip = _starSound;
            _audioSource.loop = true;
            _audioSource.Play();
            _magicSystem.gameObject.SetActive(true);
            yield return StartCoroutine(FadeSound());
            _magicSystem.gameObject.SetActive(false);
            _audioSource.loop = false;
            _audioSource.Stop();
            callback();
        }
    }

    IEnumerator FadeSound()
    {
        // Volumes hold for 0.5 seconds, then fall linearly to zero over the next 0.5; at a timer
        // of 0.25 both are 0.5.
        yield return new WaitForSeconds(0.5f);

        float timer = 0;
        while (timer < 0.5f)
        {
            timer += Time.deltaTime;
            _voiceOver.volume = 1 - timer * 2;
            _audioSource.volume = 1 - timer * 2;
            yield return 1;
        }
    }
}
