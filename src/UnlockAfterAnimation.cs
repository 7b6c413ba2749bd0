/*
 * Re-enables profile list input when the animator leaves the state that carries this behaviour.
 */
using UnityEngine;

public class UnlockAfterAnimation : StateMachineBehaviour 
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponentInChildren<ProfileListController>().Lock(false);
    }
}
