/*
 * Plays the attached AudioSource's clip once so that it ends a padding interval before an
 * animation finishes. The animation length comes from an Animation component's clip, or from a
 * fixed duration when there is none. When the voice clip plus padding does not fit, it logs an
 * error and starts the clip at once.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

[RequireComponent(typeof (AudioSource))]
public class AnimationVoTrigger : MonoBehaviour {
    [SerializeField] private Animation _animation;

    [SerializeField, Tooltip("For when there is not FBX animation")] private float _animationDuration = 0;
    [SerializeField] private float _padding = 1.5f;

    void Start() {
        if(_animation == null) {
            // No Animation assigned in the inspector, so the first one found in the scene is used.
            _animation = FindObjectOfType<Animation>();
        }

        if(_animation == null && _animationDuration == 0) {
            Debug.LogError("No animation set");
        } 
        
        var source = GetComponent<AudioSource>();
        source.loop = false;

        var vo = source.clip.length;
        var anim = _animation == null ? _animationDuration : _animation.clip.length;
        
        if (vo + _padding > anim) {
            Debug.LogError("AnimationVoTrigger: VO too long for animation. VO: " + source.clip.name + " (" + vo + "), Anim: " + (_animation != null ? _animation.clip.name : string.Empty) + " (" + anim + ")");
            source.Play();
        } else {
            // The delay lines up the clip's end with the animation's end minus padding: anim 10 s,
            // VO 6 s, padding 1.5 s gives a 2.5 s delay, so the voice ends at 8.5 s.
            source.PlayDelayed(anim - vo - _padding);
        }
    }

    void Reset() {
        _animation = FindObjectOfType<Animation>();
    }
}
