/*
 * Shows or hides a tutorial pointer through the PointerManager, aimed at a configured list of
 * objects. TransformEvaluator resolves those objects to Vector2 positions each time the pointer is
 * shown.
 */
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Utilities.Evaluators;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial.Pointer
{
    public partial class PointerCaller : DJBehaviour
    {
        [SerializeField]
        private PointerType pointerType;

        [SerializeField]
        private Object[] objects;

        [SingletonRef]
        private PointerManager manager;

        [SingletonRef]
        private CameraManager cameraManager;

        /// <summary>
        /// Position buffer sized in Awake to match objects and overwritten in place on every
        /// ShowPointer call, so the manager receives the same array instance each time.
        /// </summary>
        private Vector2[] tfs;

        public void ShowPointer()
        {
            // Calls made while the component is disabled are ignored.
            if (!enabled)
            {
                return;
            }

            for (var index = 0; index < objects.Length; index++)
            {
                Vector2 targetPos = TransformEvaluator.VEvaluate(objects[index]).Position;
                tfs[index] = targetPos;
            }

            manager.ShowPointer(pointerType, tfs);
        }

        public void HidePointer()
        {
            if (!enabled)
            {
                return;
            }

            manager.HidePointer();
        }

        protected override void Awake()
        {
            base.Awake();
            tfs = new Vector2[objects.Length];
        }
    }
}
