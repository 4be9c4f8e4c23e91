/*
 * Drives Spine animations on a turret's head skeleton and, when animateBase is set, its base
 * skeleton, both located through Bootstrapper callbacks. Every named Set...Animation method ends
 * in SetAnimation. SetAnimation checks the current state's interrupt and repeat flags, hands the
 * new state's sounds to the relay, sets its immediate sequence and queues the rest on both
 * skeletons. currentState is shared by these methods and by the reload and charge checks, and the
 * AbilityManager cooldown hook triggers the reload state. Nothing plays on a skeleton until its
 * bootstrap callback has stored its AnimationState.
 */
using System.Linq;

using Assets.Scripts.Audio;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;

using RalneVia;
using Spine.Unity;

using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Spine
{
    public partial class SpineController : DJBehaviour, IBootstrappable
    {
        /// <summary>
        /// Cached head and base visuals and their Spine components; all stay null until the
        /// matching bootstrap callback or GenerateBase fills them, and SetAnimationState skips
        /// whichever side is still null.
        /// </summary>
        private GameObject visualHead = null;
        private GameObject visualBase = null;
        private SkeletonObject skeletonObjectHead = null;
        private SkeletonAnimation skelAnimationHead = null;
        private global::Spine.AnimationState spineAnimationStateHead = null;
        private SkeletonObject skeletonObjectBase = null;
        private SkeletonAnimation skelAnimationBase = null;
        private global::Spine.AnimationState spineAnimationStateBase = null;

        /// <summary>
        /// Keys passed to the Bootstrapper to obtain the head and base visual objects.
        /// </summary>
        [Space, SerializeField, Header("BootStrap IDs")] private BootstrapId visualId = null;
        [SerializeField] private BootstrapId baseVisualId = null;

        [Header("Common Spine Sequences"), Space]
        public SpineAnimationState damageAnimationState;
        public SpineAnimationState fireAnimationState;
        public SpineAnimationState chargeAnimationState;
        public SpineAnimationState unreloadedChargeAnimationState;
        public SpineAnimationState aimAnimationState;
        public SpineAnimationState lockedInState;
        public SpineAnimationState idleState;
        public SpineAnimationState idleNonCinematicState;
        public SpineAnimationState cinematicSequence;
        public SpineAnimationState reloadAnimationState;
        public SpineAnimationState spawnAnimationState;

        /// <summary>
        /// When set, SetChargeAnimation plays the aim state instead of any charge state.
        /// </summary>
        [SerializeField, Space]
        private bool aimOnPress = false;

        /// <summary>
        /// Checked at bootstrap and on each animation call; when false the base skeleton is neither
        /// looked up nor animated.
        /// </summary>
        public bool animateBase = true;
        public SpineAnimationState destructionState;

        [SerializeField] private EmptyEvent OnReloadActivate = null;
        [SerializeField] private EmptyEvent OnFireActivate = null;
        [SerializeField] private EmptyEvent OnChargeActivate = null;
        [SerializeField] private EmptyEvent OnIdleActivate = null;

        private AbilityManager abilityManager = null;
        protected override void Awake()
        {
            base.Awake();

            // Starting in the idle state means a first SetIdleAnimation call is ignored unless
            // idleState is repeatable, because the gate in SetAnimation sees it as already
            // current; if idleState is not interruptible, no state can replace it.
            currentState = idleState;

            abilityManager = GetComponent<AbilityManager>();
            if (abilityManager)
            {
                // When the ability's cooldown ends the reload state plays, but only if the turret
                // is still in its fire state.
                abilityManager.OnCooldownEnd += SetReloadAnimation;
            }
        }

        private void OnDestroy()
        {
            // Listeners are cleared and the cooldown handler detached so no callback reaches this
            // destroyed component.
            OnReloadActivate.Clear();
            OnFireActivate.Clear();
            OnChargeActivate.Clear();

            if (abilityManager)
            {
                abilityManager.OnCooldownEnd -= SetReloadAnimation;
            }
        }

        /// <summary>
        /// The state last accepted by SetAnimation, read by its gate and by the reload, charge and
        /// IsInChargeState checks.
        /// </summary>
        private SpineAnimationState currentState;
        /// <summary>
        /// May be null; sounds are then skipped.
        /// </summary>
        [OptionalRef] private TurretSoundEffectRelay audioRelay;

        [ComponentRef] private Bootstrapper bootStrapper;

        public void Bootstrap(Bootstrapper boot)
        {
            // The callback may run now or later; until it runs the head fields stay null and head
            // animation calls are skipped.
            boot.Depend(visualId, (obj) =>
            {
                visualHead = obj;
                skeletonObjectHead = visualHead.GetComponent<SkeletonObject>();
                skelAnimationHead = skeletonObjectHead.SkeletonChildObject;
                spineAnimationStateHead = skelAnimationHead.AnimationState;
            });

            if (animateBase)
            {
                boot.Depend(baseVisualId, (obj) =>
                {
                    visualBase = obj;
                    skeletonObjectBase = visualBase.GetComponent<SkeletonObject>();
                    skelAnimationBase = skeletonObjectBase.SkeletonChildObject;
                    spineAnimationStateBase = skelAnimationBase.AnimationState;
                });
            }
        }

        // This is for updating our visuals if we upgrade our tower
        public void OnUpdateVisual()
        {
            // Re-reads the skeleton components from the head object already held, so the head
            // bootstrap callback must have run first.
            skeletonObjectHead = visualHead.GetComponent<SkeletonObject>();
            skelAnimationHead = skeletonObjectHead.SkeletonChildObject;
            spineAnimationStateHead = skelAnimationHead.AnimationState;

            if (animateBase)
            {
                if (visualBase == null)
                {
                    GenerateBase();
                }
                // GenerateBase may still find nothing, so the base fields are refreshed only when
                // a base object exists.
                if (visualBase != null)
                {
                    skeletonObjectBase = visualBase.GetComponent<SkeletonObject>();
                    skelAnimationBase = skeletonObjectBase.SkeletonChildObject;
                    spineAnimationStateBase = skelAnimationBase.AnimationState;
                }
            }
        }



        private void GenerateBase()
        {
            // Fetches the base visual directly from this object's Bootstrapper; a null result
            // leaves the base fields as they were.
            visualBase = bootStrapper.Get(baseVisualId);
            if (visualBase != null)
            {
                skeletonObjectBase = visualBase.GetComponent<SkeletonObject>();
                skelAnimationBase = skeletonObjectBase.SkeletonChildObject;
                spineAnimationStateBase = skelAnimationBase.AnimationState;
            }
        }

        private void SetAnimationState(string state, bool loop = true, int trackIndex = 0)
        {
            if (spineAnimationStateHead != null)
            {
                // Checking FindAnimation first turns a missing animation name into a logged error
                // instead of passing an unknown name to Spine.
                if (spineAnimationStateHead.Data.SkeletonData.FindAnimation(state) != null)
                {
                    // SetAnimation sets the track's current animation and discards anything queued
                    // on it.
                    spineAnimationStateHead.SetAnimation(trackIndex, state, loop);
                }
                else
                {
                    LogError("The turret head object of %  did not have animation with name % ", gameObject.name, state);
                }
            }
            if (animateBase && spineAnimationStateBase != null)
            {
                if (spineAnimationStateBase.Data.SkeletonData.FindAnimation(state) != null)
                {
                    spineAnimationStateBase.SetAnimation(trackIndex, state, loop);
                }
                else
                {
                    LogError("The turret base object of %  did not have animation with name % ", gameObject.name, state);
                }
            }
        }

        private void QueueState(string state, bool loop = true, float delay = 0, int trackIndex = 0)
        {
            if (spineAnimationStateHead != null)
            {
                if (spineAnimationStateHead.Data.SkeletonData.FindAnimation(state) != null)
                {
                    // AddAnimation appends after the entries already queued on the track; with
                    // delay 0 Spine starts it as the previous entry finishes.
                    spineAnimationStateHead.AddAnimation(trackIndex, state, loop, delay);
                }
                else
                {
                    LogError("The turret head object of %  did not have animation with name % ", gameObject.name, state);
                }
            }
            if (animateBase && spineAnimationStateBase != null)
            {
                if (spineAnimationStateBase.Data.SkeletonData.FindAnimation(state) != null)
                {
                    spineAnimationStateBase.AddAnimation(trackIndex, state, loop, delay);
                }
                else
                {
                    LogError("The turret base object of %  did not have animation with name % ", gameObject.name, state);
                }
            }
        }

        public void SetAnimation(SpineAnimationState state)
        {

            // Checks if we are hosting because we don't want to queue animations in a lobby like setup
            if (NetworkServer.active)
            {
                // On a server or host nothing is animated and currentState stays unchanged.
                return;
            }

            Assert(state != null, "Null state was passed to SetAnimation()");

            //Checks if the state is able to be interupt and it was able to be interupted
            // OR if the state isn't repeatable and the state is different from current state
            if (currentState != null)
            {
                // The gate reads only the current state's flags. Example: if fire is current and
                // not interruptible, every request is ignored; if charge is current, interruptible
                // and not repeatable, a second charge request is ignored while a fire request is
                // accepted.
                if (!currentState.Interuptable || (!currentState.Repeatable && currentState == state))
                {
                    return;
                }
            }

            // currentState changes before any skeleton is touched, so it records the state even
            // when no visual has been bootstrapped yet.
            currentState = state;
            // Check to see if soundeffectRelay exist AND the animation state requires a sound
            if (audioRelay != null && state.AudioClips != null && state.AudioClips.Length > 0)
            {
                // Each clip of the state is handed to the relay in turn, before the animations are
                // set.
                foreach (PlayableAudioClip soundEffect in state.AudioClips)
                {
                    audioRelay.PlaySound(soundEffect);
                }
            }


            var customSequence = state.ImmediateSequence;
            // The immediate sequence replaces the track's content, then each queued sequence is
            // appended in array order, giving immediate, queued[0], queued[1] and so on.
            SetAnimationState(customSequence.AnimationName, customSequence.Loopable);

            for (int seqindex = 0; seqindex < state.QeuedSequences.Length; seqindex++)
            {
                var qeuedSequence = state.QeuedSequences[seqindex];
                QueueState(qeuedSequence.AnimationName, qeuedSequence.Loopable);
            }
        }

        public void SetFireAnimation()
        {
            // The fire event is raised even when the gate in SetAnimation rejects the fire state.
            OnFireActivate.Invoke();
            SetAnimation(fireAnimationState);
        }

        public void SetDestructionAnimation()
        {
            // The implicit bool test skips an unassigned destruction state.
            if (destructionState)
            {
                SetAnimation(destructionState);
            }
        }
        public void SetIdleAnimation()
        {
            OnIdleActivate.Invoke();
            // OnIdleActivate fires even when no idle state is assigned.
            if (idleState != null) SetAnimation(idleState);
        }

        public void SetIdleNonCinematicAnimation()
        {
            // These wrappers pass their field as is, so an unassigned state trips the assert in
            // SetAnimation.
            SetAnimation(idleNonCinematicState);
        }

        public void SetSpawnAnimation()
        {
            SetAnimation(spawnAnimationState);
        }



        public void SetReloadAnimation()
        {
            // Reload follows only a fire state: after charge or idle, the end of a cooldown
            // changes nothing.
            if (reloadAnimationState != null && currentState == fireAnimationState)
            {
                OnReloadActivate.Invoke();
                SetAnimation(reloadAnimationState);
            }
        }

        public void SetChargeAnimation()
        {
            // Three cases in priority order: aim on press; a charge started while still in fire
            // uses the unreloaded charge and raises the reload event; otherwise the normal charge,
            // whose event fires even if no charge state is set.
            if (aimOnPress)
            {
                SetAimAnimation();
            }
            else if (unreloadedChargeAnimationState != null && currentState == fireAnimationState)
            {
                OnReloadActivate.Invoke();
                SetAnimation(unreloadedChargeAnimationState);
            }
            else
            {
                OnChargeActivate.Invoke();
                if (chargeAnimationState != null) SetAnimation(chargeAnimationState);
            }
        }

        private void SetAimAnimation()
        {
            SetAnimation(aimAnimationState);
        }

        public void SetLockedInAnimation()
        {
            SetAnimation(lockedInState);
        }

        public void SetDamageAnimation()
        {
            SetAnimation(damageAnimationState);
        }

        public void SetCinematicAnimation()
        {
            SetAnimation(cinematicSequence);
        }


        public bool IsInChargeState()
        {
            // True only for the normal or unreloaded charge state; if both are unassigned and
            // currentState is null, this check keeps null == null from counting as a match.
            if (currentState == null) return false;
            if (currentState == chargeAnimationState || currentState == unreloadedChargeAnimationState)
            {
                return true;
            }
            return false;
        }
    }
}
