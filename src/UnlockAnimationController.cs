/*
 * Plays an unlock sequence: every particle system under _particleSystem starts, then after
 * _brushesStartDelay the animator gets its Start trigger. With _autoPlay the sequence begins
 * _autoStartDelay seconds after Start (by default particles at 2 s, trigger at 3 s); otherwise a
 * caller must invoke StartAnimation.
 */
using System.Collections;
using UnityEngine;

public class UnlockAnimationController : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private bool _autoPlay;

    [SerializeField]
    private ParticleSystem _particleSystem;

    [SerializeField]
    private float _autoStartDelay = 2.0f;
    [SerializeField]
    private float _brushesStartDelay = 1.0f;

    // Use this for initialization
    private void Start()
    {
        if (_autoPlay)
        {
            StartCoroutine(DelayedAnimationStart(_autoStartDelay));
        }
        // Runs before the delayed start fires, so particles stay silent until StartAnimation.
        StopParticles();
    }

    private IEnumerator DelayedAnimationStart(float time)
    {
        yield return new WaitForSeconds(time);
        StartAnimation();
    }

    private void StopParticles()
    {
        // Includes _particleSystem itself as well as its children.
        ParticleSystem[] particles = _particleSystem.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }
    }

    private void StartParticles()
    {
        ParticleSystem[] particles = _particleSystem.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Play();
        }
    }

    public void StartAnimation()
    {
        StartParticles();
        StartCoroutine(StartBrushes());
    }

    private IEnumerator StartBrushes()
    {
        yield return new WaitForSeconds(_brushesStartDelay);
        _animator.SetTrigger("Start");
    }
}
