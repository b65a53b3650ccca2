// Stand-in for the animator-events helper script: not that script. It follows an animator's state and tells its
// target once for each state the animator enters (message OnAnimatorStateEnter with the state's hash).
using System.Collections.Generic;
using UnityEngine;

public class AnimatorEvents : MonoBehaviour
{
    Animator mAnimator;
    Transform mTarget;
    readonly HashSet<int> mFired = new HashSet<int>();

    public void SetAnimator(Animator animator) { mAnimator = animator; }
    public void SetTarget(Transform target) { mTarget = target; }
    /// <summary>Forgets which states were told, so that each is told again when entered.</summary>
    public void ResetEvents() { mFired.Clear(); }

    void Update()
    {
        if (mAnimator == null || mTarget == null) return;
        int state = mAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        if (mFired.Add(state)) mTarget.SendMessage("OnAnimatorStateEnter", state, SendMessageOptions.DontRequireReceiver);
    }
}
