using RalneVia;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// Base of the components of a tutorial state that wait for something to happen in the battle and react once.
    /// </summary>
    public abstract class TutorialReaction : DJBehaviour
    {
        /// <summary>
        /// The tutorial this reaction belongs to, holding the registry of the entities it tracks.
        /// </summary>
        protected TutorialComponent Tutorial { get; private set; }

        /// <summary>
        /// Set once the reaction has happened, so it reacts only once.
        /// </summary>
        public bool Done { get; protected set; }

        protected override void Awake()
        {
            base.Awake();
            Tutorial = GetComponentInParent<TutorialComponent>();
        }
    }
}
