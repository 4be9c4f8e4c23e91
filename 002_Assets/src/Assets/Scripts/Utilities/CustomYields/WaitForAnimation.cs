using UnityEngine;

namespace Assets.Scripts.Utilities.CustomYields
{
    /// <summary>
    /// Waits until the animator has entered the named state (on its base layer) and played it to its end.
    /// </summary>
    public class WaitForAnimation : CustomYieldInstruction
    {
        // The state is entered on the animator's next update; if it never is, stop waiting after this many seconds.
        private const float EnterTimeout = 1f;

        private readonly Animator animator;
        private readonly string stateName;
        private readonly float startTime;
        private bool entered;

        public WaitForAnimation(Animator animator, string stateName)
        {
            this.animator = animator;
            this.stateName = stateName;
            startTime = Time.realtimeSinceStartup;
        }

        public override bool keepWaiting
        {
            get
            {
                if (animator == null || !animator.isActiveAndEnabled)
                {
                    return false;
                }

                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                if (info.IsName(stateName))
                {
                    entered = true;
                    return info.normalizedTime < 1f;
                }

                // Once the state has been left, the animation is over.
                return !entered && Time.realtimeSinceStartup - startTime < EnterTimeout;
            }
        }
    }
}
