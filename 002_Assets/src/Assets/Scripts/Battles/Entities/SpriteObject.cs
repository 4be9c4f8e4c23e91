/*
 * During bootstrap, waits for the visual object registered under visualId and exposes its sprite
 * renderer and spine skeleton game object.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities {
    public class SpriteWrapper : DJBehaviour, IBootstrappable {
        [SerializeField]
        BootstrapId visualId;

        public SpriteRenderer Sprite { get; private set; }
        public GameObject Spine { get; private set; }

        /// <summary>
        /// Both callbacks depend on the same visual; each property stays null if that object lacks
        /// the matching component.
        /// </summary>
        public void Bootstrap(Bootstrapper boot) {
            boot.Depend(visualId, obj => {
                var data = obj.GetComponent<SpriteObject>();
                if (data != null) Sprite = data.Renderer;
            });
            boot.Depend(visualId, obj => {
                var skele = obj.GetComponent<SkeletonObject>();
                if(skele != null) {
                    Spine = skele.SkeletonChildObject.gameObject;
                }
            });
        }
    }
}
