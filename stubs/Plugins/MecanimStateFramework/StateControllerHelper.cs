// Stand-in for the Unity Gems Mecanim-state framework (StateControllerHelper): written from the project's callers.
using UnityEngine;

public static class StateControllerHelper
{
    // puts the target's animator into the named state
    public static void SetState(Transform target, string state)
    {
        Animator animator = target.GetComponentInChildren<Animator>();
        if (animator != null)
            animator.Play(state);
    }
}
