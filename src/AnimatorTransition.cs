/*
 * Waits for the Animator's base layer to leave the named state, then asks the shared AppController
 * to load the chosen scene.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorTransition : MonoBehaviour
{
    [SerializeField]
    [SceneSelect]
    private string _sceneToLoad;

    private Animator _animator;
    [SerializeField]
    private string _animationName = "State Name Here";

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }


    private void Update()
    {
        // Only layer 0 is checked, and a name matching no state passes on the very first frame.
        if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(_animationName) && !_animator.IsInTransition(0))
        {
            StartTransition();
        }
    }

    public void StartTransition()
    {
        AppController.Instance.LoadScene(_sceneToLoad);
    }
}
