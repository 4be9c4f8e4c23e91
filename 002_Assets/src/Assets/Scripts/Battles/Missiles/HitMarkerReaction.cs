using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.SpriteAtlasses;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Utilities.Extensions;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// Shows a sprite on hit, and doesn't disapper.
    /// </summary>
	public class HitMarkerReaction : MissileReaction
    {
        [SerializeField]
        private SpriteAtlasReference spriteReference;

        //Should we also rotate this sprite to the velocity?
        [SerializeField]
        private bool rotateToVelocity;

        [SerializeField] private Color color = Color.white;

        [SerializeField] private GameObject spritePrefab;
        [SerializeField] private Vector3 scale = Vector3.one;

        /// <summary>
        /// The hit marker, made on start and shown on hit.
        /// </summary>
        private GameObject spriteObject;

        /// <summary>
        /// Our movement for velocity.
        /// </summary>
        private Movement movement;

        /// <summary>
        /// Client-side prediction only: the marker appears in simulated hits on non-host clients
        /// and never on the host.
        /// </summary>
        protected override void React(RaycastHit2D hit, bool simulating)
        {
            //We only do that during a simulation.
            if (!simulating)
            {
                return;
            }

            //The host doesn't have hit sprite markers.
            if (NetworkServer.active)
            {
                // Start never creates spriteObject on the host, so returning here avoids touching
                // a null marker.
                return;
            }


            //Client-side prediction. On "hit", we set our position to their calced position.
            spriteObject.transform.position = transform.position;

            //Show.
            spriteObject.SetActive(true);

            // movement is fetched only if rotateToVelocity was set when the marker was created in
            // Start.
            if (rotateToVelocity)
            {
                //Sef rotation.
                spriteObject.transform.rotation =
                    transform.position.GetRotationTo(transform.position + (Vector3) movement.MoveDirection);
            }
        }

        public override void Start()
        {
            //No hit markers for host.
            if (NetworkServer.active)
            {
                // The host never creates the marker, so spriteObject stays null there.
                return;
            }

            // The marker is created once per component and reused; later Start calls only hide it
            // again.
            if (spriteObject == null)
            {
                //Memo movement.
                if (rotateToVelocity)
                {
                    movement = GetComponent<Movement>();
                }

                //Make and hide the sprite.
                spriteObject = Instantiate(spritePrefab, transform, false);
                spriteObject.GetComponent<SpriteRenderer>().sprite = spriteReference.Sprite;
                spriteObject.GetComponent<SpriteRenderer>().color = color;
                spriteObject.transform.localScale = scale;
            }

            //Hide.
            spriteObject.SetActive(false);
        }
    }
}
