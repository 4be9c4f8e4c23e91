/*
 * Spawns short-lived indicator sprites for hits at world positions that lie outside the camera
 * view. Each spawn runs its own coroutine, which sizes and colours the sprite from the damage
 * amount. Every frame it then hides the sprite while the position is on screen. Off screen, it
 * clamps the sprite into a rectangle centred on this object and turns it towards the hit. The
 * component is registered as the DamageIndicator singleton for its lifetime, and every later step
 * depends on the camera it reads in Start.
 */
using System.Collections;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public partial class DamageIndicator : DJBehaviour, Singleton
    {
        [SerializeField] private GameObject indicatorPrefab;
        [SerializeField] private Gradient damageGradient;
        [SerializeField] private Color criticalColor;
        [SerializeField] private int maxDamage;
        [SerializeField] private float minScale;
        [SerializeField] private float maxScale;
        [SerializeField] private float indicatorLifetime;
        [SerializeField] private float outlineCollider;
        
        private Camera sceneCamera;
        
        protected override void Awake()
        {
            Singletons.Register<DamageIndicator>(this);
        }

        private void OnDestroy()
        {
            Singletons.Remove<DamageIndicator>();
        }

        private void Start()
        {
            sceneCamera = Singletons.Get<CameraManager>().Camera;
        }

        public void SpawnDamageIndicator(Vector2 position, float damage, bool critical = false)
        {
            StartCoroutine(IndicatorSpawn(position, damage, critical));
        }

        /// <summary>
        /// Builds a rectangle the size of the camera's view in world units, then subtracts one
        /// amount from both sides: the shorter side times one minus outlineCollider. For a 16 by 9
        /// view and outlineCollider 0.1, that amount is 8.1, which leaves 7.9 by 0.9.
        /// </summary>
        private Rect calcRect()
        {
            Rect borders = new Rect((Vector2) transform.position,
                sceneCamera.ViewportToWorldPoint(Vector2.one) - sceneCamera.ViewportToWorldPoint(Vector2.zero));

            float collider = borders.width > borders.height
                ? borders.height - borders.height * outlineCollider
                : borders.width - borders.width * outlineCollider;

            borders.width -= collider;
            borders.height -= collider;
            return borders;
        }

        private Vector2 calcPosition(Vector2 collisionPosition)
        {
            Rect borders = calcRect();
            // Rect.position is the minimum corner, so this shift centres the rectangle on this
            // object's position before clamping.
            borders.position -= new Vector2(borders.width / 2, borders.height / 2);
            collisionPosition.y = Mathf.Clamp(collisionPosition.y, borders.yMin, borders.yMax);
            collisionPosition.x = Mathf.Clamp(collisionPosition.x, borders.xMin, borders.xMax);
            return collisionPosition;
        }

        private IEnumerator IndicatorSpawn(Vector2 position, float damage, bool critical)
        {
            var indicator = Instantiate(indicatorPrefab);

            SpriteRenderer image = indicator.GetComponent<SpriteObject>().Renderer;

            //Proportional size and color gradient to the damage amount.
            float damageScale = Mathf.Clamp(damage / maxDamage, 0, 1);

            Color indicatorColor;
            if (!critical)
            {
                indicatorColor = damageGradient.Evaluate(damageScale);
            }
            else
            {
                //For critical hits, we don't want variability based on damage amount
                indicatorColor = criticalColor;
            }
            image.color = indicatorColor;

            if (!critical)
            {
                // Blends linearly between minScale and maxScale. Damage 50 with maxDamage 200
                // gives 0.25, so with scales 0.5 and 1.5 the size is 0.75, and any damage at or
                // above maxDamage gives maxScale.
                float indicatorScale = damageScale * (maxScale - minScale) + minScale;
                image.gameObject.transform.localScale = new Vector3(indicatorScale, indicatorScale, 1);
            }
            else
            {
                image.gameObject.transform.localScale = new Vector3(maxScale, maxScale, 1);
            }

            //Lifetime
            float time = 0;
            while (time <= indicatorLifetime)
            {
                time += Time.deltaTime;

                // The hit position is captured once at spawn, so the indicator keeps tracking that
                // point and not a moving target.
                Vector3 viewpoint = sceneCamera.WorldToViewportPoint(position);
                //Check if the enemy is inside the camera view
                if (viewpoint.x >= 0 && viewpoint.x <= 1 && viewpoint.y >= 0 && viewpoint.y <= 1)
                {
                    image.gameObject.SetActive(false);
                    yield return null;
                }
                else
                {
                    image.gameObject.SetActive(true);

                    indicator.transform.position = calcPosition(position);
                    // Points the sprite's right axis from the view centre towards the hit.
                    indicator.transform.right =
                        position -
                        (Vector2) sceneCamera.ViewportToWorldPoint(new Vector2(.5f, .5f));

                    yield return null;
                }
            }

            // Runs once the summed frame times pass indicatorLifetime.
            Destroy(indicator);
            yield return null;
        }
    }
}
