/*
 * Shows a static sprite for an entity: on an active network client, it waits for the object
 * registered under parentID, spawns spritePrefab beneath it with the configured sprite, and
 * registers the result under selfID.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities.Visual
{
    public class VisualSprite : DJBehaviour, IBootstrappable
    {
        [SerializeField] private GameObject spritePrefab;
        [SerializeField] private BootstrapId parentID;
        [SerializeField] private BootstrapId selfID;
        [SerializeField] private Sprite sprite;
        [SerializeField] private int sortingOrder = 0;

        public SpriteObject SpriteObject { get; private set; }

        public BootstrapId BootstrapID => selfID;

        public void Bootstrap(Bootstrapper boot)
        {
            // When no client is running, nothing is spawned, SpriteObject stays null and selfID is
            // never registered, so dependents of that id get no callback.
            if (!NetworkClient.active)
            {
                return;
            }
            
            boot.Depend(parentID, obj =>
            {
                var go = Instantiate(spritePrefab, obj.transform, false);
                SpriteObject = go.GetComponent<SpriteObject>();
                // The configured sprite replaces whatever the prefab's renderer had.
                SpriteObject.Renderer.sprite = sprite;
                boot.Register(selfID, go);
            });
        }
    }
}
