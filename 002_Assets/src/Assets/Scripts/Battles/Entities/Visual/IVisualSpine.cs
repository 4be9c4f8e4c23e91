using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Spine.Unity;

namespace Assets.Scripts.Battles.Entities.Visual
{
    /**
     * What the placement ghost needs to know to show a copy of an entity's spine visual.
     */
    public interface IVisualSpine
    {
        BootstrapId SelfId { get; }
        SkeletonDataAsset SkeletonData { get; }
        string DefaultAnimationState { get; }
        bool AnimationLoop { get; }
        bool SetSkin { get; }
        string Skin { get; }
    }
}
