/*
 * Drives a nine-sliced health bar over an entity on network clients. Health changes resize the
 * main bar at once, while a second trailing bar catches up at lerpSpeed after a pause following
 * damage. The first damage or an EnableHealthBar call fades the bar renderers in, and damage also
 * slides the level badge to its bar-active position. Ownership picks friendly or enemy sprites,
 * match start fades the level badge in, and death fades every child sprite and the level text out.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.UI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Display
{
    public partial class HealthBarDisplay : UI.Display
    {
        [SerializeField] private TextMeshPro levelText;
        [SerializeField] private GameObject levelRoot;
        [SerializeField] private GameObject barRoot;
        [SerializeField] private Vector3 levelPositionWhenBarIsActive;
        public GameObject LevelRoot => levelRoot;
        public TextMeshPro LevelText => levelText;

        [SerializeField] private SpriteRenderer levelIndicatorSprite;
        [SerializeField] private SpriteRenderer healthBarSprite;
        [SerializeField] private SpriteRenderer healthBarLerpSprite;
        [SerializeField] private Sprite friendlySprite;
        [SerializeField] private Sprite enemySprite;

        [SerializeField] private Sprite friendlyLevelIndicatorSprite;
        [SerializeField] private Sprite enemyLevelIndicatorSprite;

        [SerializeField] private float lerpSpeed = 4;
        private SpriteRenderer[] barRenderers;
        private SpriteRenderer[] levelRenderers;
        private SpriteRenderer[] allSpriteRenderers;
        /// <summary>
        /// Time.time of the latest damage, which opens a 0.75 second pause in Update before the
        /// trailing bar moves.
        /// </summary>
        private float damagedTime;
        /// <summary>
        /// Full authored width of the health bar sprite, captured in Awake; every later width is a
        /// fraction of it.
        /// </summary>
        private float nineSliceWidth;
        private HealthProxy health;

        private bool lerpingHealthBar;
        /// <summary>
        /// Guards EnableHealthBar so that repeated damage does not restart the fade-in tweens.
        /// </summary>
        private bool healthBarShowing;

        protected override void Awake()
        {
            base.Awake();
            allSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            levelRenderers = levelRoot.GetComponentsInChildren<SpriteRenderer>();
            barRenderers = barRoot.GetComponentsInChildren<SpriteRenderer>();

            nineSliceWidth = healthBarSprite.size.x;
            // Starts the bar at full width, since a fraction of 1 gives the authored width.
            SetSpriteWidth(1);
        }

        protected override void Start()
        {
            base.Start();
            // Subscriptions happen only on a network client, and health stays null elsewhere,
            // which is why Update and OnDestroy check the same flag.
            if (NetworkClient.active)
            {
                health = Root.GetComponent<HealthProxy>();
                health.Origin.OnHealthChangedEvt += HealthChanged;
                Root.GetComponent<Health>().OnDamageEvt += OnDamaged;
                Root.GetComponent<Health>().OnDeathEvt += OnDeath;
                GetComponentInParent<TeamProxy>().Origin.OnOwnershipSet.Event += (ownership) =>
                {
                    if (ownership == Ownership.Mine)
                    {
                        healthBarSprite.sprite = friendlySprite;
                        levelIndicatorSprite.sprite = friendlyLevelIndicatorSprite;
                    }
                    else
                    {
                        healthBarSprite.sprite = enemySprite;
                        levelIndicatorSprite.sprite = enemyLevelIndicatorSprite;
                    }
                };
                Singletons.Get<GameLifeCycle>().OnMatchStart.Event += () =>
                {
                    foreach (var r in levelRenderers)
                    {
                        // Killing running tweens first keeps an earlier fade on the same renderer
                        // from competing with this one.
                        r.DOKill();
                        r.DOFade(1, 0.25f);
                    }

                    levelText.DOKill();
                    levelText.DOFade(1, 0.25f);
                };
            }
        }

        public void EnableHealthBar()
        {
            if (healthBarShowing)
            {
                return;
            }
            healthBarShowing = true;
            foreach (var r in barRenderers)
            {
                r.DOKill();
                r.DOFade(1, 0.5f);
            }
        }

        private void OnDamaged(float damage, Vector2 direction)
        {
            damagedTime = Time.time;
            EnableHealthBar();

            // The badge moves on every damage, even after the bar is already showing.
            levelRoot.transform.DOLocalMove(levelPositionWhenBarIsActive, 0.25f);
        }

        private void OnDeath()
        {
            foreach (var r in allSpriteRenderers)
            {
                r.DOKill();
                r.DOFade(0, 0.25f);
            }

            levelText.DOKill();
            levelText.DOFade(0, 0.25f);
        }

        private void SetSpriteWidth(float size01)
        {
            var size = healthBarSprite.size;
            // Example: with an authored width of 2 and a fraction of 0.4, the bar becomes 0.8 wide
            // while its height is kept.
            size.x = size01 * nineSliceWidth;
            healthBarSprite.size = size;
        }

        private void HealthChanged(float newHealth)
        {
            // The event argument is ignored; the width comes from the origin's HealthPercentage,
            // which SetSpriteWidth treats as a 0..1 fraction.
            SetSpriteWidth(health.Origin.HealthPercentage);
        }

        private void Update()
        {
            if (NetworkClient.active)
            {
                // The pause holds only if the trailing bar had already caught up when damage
                // arrived, because a catch-up in progress keeps lerpingHealthBar true.
                if (Time.time > damagedTime + 0.75f)
                {
                    lerpingHealthBar = true;
                }

                if (lerpingHealthBar)
                {
                    var size = healthBarLerpSprite.size;
                    // Moves at most lerpSpeed width units per second; for example, at the default
                    // 4 and 60 fps that is about 0.067 per frame.
                    size.x = Mathf.MoveTowards(size.x, healthBarSprite.size.x, lerpSpeed * Time.deltaTime);

                    // Snaps within 0.01 and resets damagedTime to 0, so the check above passes
                    // again next frame and later resizes are followed without waiting until new
                    // damage arrives.
                    if (Mathf.Abs(size.x - healthBarSprite.size.x) < 0.01f)
                    {
                        size.x = healthBarSprite.size.x;
                        lerpingHealthBar = false;
                        damagedTime = 0;
                    }

                    healthBarLerpSprite.size = size;
                }
            }
        }

        private void OnDestroy()
        {
            if (NetworkClient.active)
            {
                // Only the health-changed handler is removed, and only on clients, where health
                // was assigned.
                health.Origin.OnHealthChangedEvt -= HealthChanged;
            }
        }
    }
}
