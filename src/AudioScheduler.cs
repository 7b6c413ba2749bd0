using System.Collections;
using UnityEngine;

public class AudioScheduler : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] _introClips;
    [SerializeField]
    private AudioClip[] _mainClips;

    private AudioSource _audioSource;

    [SerializeField]
    private bool _loopMainClips = true;
    [SerializeField]
    private bool _autoStart = true;


    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        if(_autoStart)
        {
            StartAudio();
        }
    }

    public void StartAudio()
    {
        StartCoroutine(DoPlayAudio());
    }

    private IEnumerator DoPlayAudio()
    {
        for (int i = 0; i < _introClips.Length; i++)
        {
            _audioSource.clip = _introClips[i];
            _audioSource.Play();

            // Waits one full clip length before the next clip. WaitForSeconds uses scaled time, so
            // timeScale changes alter the gap.
            yield return new WaitForSeconds(_audioSource.clip.length);
        }
        // The main clips play once, then again while looping is on. The length check stops an empty
        // main list from looping forever without yielding, which would freeze the frame.
        do
        {
            for (int i = 0; i < _mainClips.Length; i++)
            {
                _audioSource.clip = _mainClips[i];
                _audioSource.Play();

                yield return new WaitForSeconds(_audioSource.clip.length);
            }
        } while (_loopMainClips && _mainClips.Length > 0);
    }
}
