/*
 * Binds one tutorial stage id to a hand placement (position, rotation, side). When that stage
 * becomes current, it shows the hand through the controller, whether the stage arrives by
 * broadcast or this object is enabled during it. Disabling the object cancels any delayed show and
 * hides the hand if its stage is still current. AdvanceTutorial lets UI events move the tutorial
 * on, but only from this listener's own stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalneVia;

using Assets.Scripts.Tutorial.Dude;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameTutorialStateListener : DJBehaviour
    {
        /// <summary>
        /// A world position handed to the hand, which projects it through the main camera onto the
        /// canvas.
        /// </summary>
        [SerializeField]
        [Space]
        [Header("Hand Properties To Set")]
        //These are the hand properties along side the meta game tutorial states to be triggered
        private Vector3 position;
        [SerializeField]
        private float rotation;
        [SerializeField]
        private ScreenSide side;

        [Space]
        [Header("Tutorial ID")]
        public MetaGameTutorialId tutorialId;

        /// <summary>
        /// When set, the position is overwritten with this object's own world position at show
        /// time.
        /// </summary>
        [Space]
        [SerializeField]
        [Header("Set At RectPosition")]
        private bool setAtRectPosition;
        
        [Header("Misc")]
        [Space]
        [SerializeField]
        private bool induceDelayBeforeShowing;
        [SerializeField]
        private float delayBeforeShowing;

        private MetaGameTutorialController tutorialController;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Depend<MetaGameTutorialController>(controller =>
            {
                tutorialController = controller;
                // Unsubscribed in OnDestroy; a null controller there means this subscription never
                // happened.
                tutorialController.OnTutorialStageSetId += OnUpdateMetaGameTutorial;
            });
        }

        /// <summary>
        /// Covers being enabled during an already-announced stage; before the controller is
        /// resolved, nothing is shown.
        /// </summary>
        private void OnEnable()
        {
            if (tutorialController != null)
            {
                if (tutorialController.currentTutorialId == tutorialId)
                    HandleShowing();
            }

        }

        public void ClearCoroutines()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// The position is resolved after the wait, so a moving rect is sampled where it ends up.
        /// </summary>
        IEnumerator ShowHandDelayed()
        {
            yield return new WaitForSeconds(delayBeforeShowing);

            if (setAtRectPosition)
                position = transform.position;

            tutorialController.FaceHand(side);
            tutorialController.RotateHand(rotation);
            tutorialController.ShowHand(position);
        }

        private void OnDisable()
        {
            // Stops a pending delayed show first so the hand does not reappear after being hidden.
            StopAllCoroutines();
            if (tutorialController != null)
            {
                if (tutorialController.currentTutorialId == tutorialId)
                    tutorialController.HideHand();
            }
        }

        /// <summary>
        /// Advances only when this component is enabled and its id is the current stage, so clicks
        /// during other stages do nothing.
        /// </summary>
        public void AdvanceTutorial()
        {
            if (!enabled) return;

            if (tutorialController != null)
            {
                if (tutorialController.currentTutorialId == tutorialId)
                    tutorialController.AdvanceTutorial();
            }
        }

        private void HandleShowing()
        {
            if (setAtRectPosition)
                position = transform.position;

            // Side and rotation are applied before ShowHand so the hand appears already oriented.
            if (!induceDelayBeforeShowing)
            {
                tutorialController.FaceHand(side);
                tutorialController.RotateHand(rotation);
                tutorialController.ShowHand(position);
            }
            else
            {
                StartCoroutine(ShowHandDelayed());
            }
        }
        
        private void OnUpdateMetaGameTutorial(MetaGameTutorialId id)
        {
            if (id == tutorialId)
            {
                HandleShowing();
            }
        }
        private void OnDestroy()
        {
            if (tutorialController != null)
                tutorialController.OnTutorialStageSetId -= OnUpdateMetaGameTutorial;
        }

        public void HideHand()
        {
            tutorialController.HideHand();
        }

        public void HideHandImmediate()
        {
            tutorialController.HideImmediate();
        }
    }
}
