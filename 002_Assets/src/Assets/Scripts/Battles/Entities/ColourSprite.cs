/*
 * Tints this object's sprite by ownership on clients. Awake subscribes to the ownership event of
 * the TeamProxy origin found on this object or a parent. Each time ownership is set, it applies
 * friendlyColour for Mine and enemyColour otherwise.
 */
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities
{
    public class ColourSprite : DJBehaviour
    {
        [SerializeField] private Color friendlyColour;
        [SerializeField] private Color enemyColour;

        SpriteRenderer spriteRenderer;
        protected override void Awake()
        {
            base.Awake();
            // On a server with no active client nothing is fetched or subscribed, so the sprite
            // keeps its colour.
            if (NetworkClient.active)
            {            
                this.spriteRenderer = this.GetComponent<SpriteRenderer>();
                if (NetworkClient.active)
                {
                    this.GetComponentInParent<TeamProxy>().Origin.OnOwnershipSet.Event += 
                        (ownership) =>
                        {
                            if (ownership == Ownership.Mine)
                            {
                                spriteRenderer.color = friendlyColour;
                            }
                            else
                            {
                                spriteRenderer.color = enemyColour;
                            }
                        };                     
                }
            } 
        }
    } 
}
