/*
 * Flies one pooled experience sprite to a target point and credits its worth to the XP bar when it
 * lands. Awake caches the transform, so SetUp must come after it. SetUp builds one DOTween
 * sequence whose completion callback reports the worth to PlayerXpDisplay and returns the object
 * to the pool passed in.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Metagame.Experience
{
    public class AnimatedExperience : DJBehaviour
    {
        [Header("Timing Related")]
        [Space]
        [SerializeField]
        private float waitTime = 0.25f;

        [Space]
        [Header("Rendering")]
        [SerializeField]
        private int baseSortingOrder = 80;

        [SerializeField] private SpriteRenderer rend;

        [Header("Animation Related")]
        [Space]
        [SerializeField]
        private float xpPunchDuration = 0.25f;

        [SerializeField]
        private float xpMoveDuration = 0.75f;

        [SerializeField]
        private float scaleUpScale = 1.2f;

        private DG.Tweening.Ease[] easeTypes = new[] { Ease.InCubic, Ease.InQuad, Ease.InQuart, Ease.InCirc, Ease.InQuint };

        private ObjectPoolQueue pool;
        private Transform xpTransform;
        private int xpWorth;

        [SingletonRef]
        private PlayerXpDisplay xpBarDisplay;

        protected override void Awake()
        {
            base.Awake();
            xpTransform = gameObject.transform;
        }

        public void SetUp(Vector2 targ, ObjectPoolQueue objectPool, int id, int worth = 1)
        {
            // Higher ids draw on top: with the default base of 80, id 3 gets sorting order 83.
            rend.sortingOrder = baseSortingOrder + id;
            pool = objectPool;
            xpWorth = worth;
            int rand = Random.Range(0, easeTypes.Length);
            Ease selected = easeTypes[rand];

            // Two yoyo loops scale up to scaleUpScale and back, which takes twice xpPunchDuration.
            // The random pause staggers several sprites, and pairing a linear X move with a
            // randomly picked ease-in Y move curves the path.
            Sequence mySequence = DOTween.Sequence()
              .Append(xpTransform.DOScale(scaleUpScale, xpPunchDuration).SetLoops(2, LoopType.Yoyo))
              .AppendInterval(Random.Range(0f, waitTime))
              .Append(xpTransform.DOLocalMoveX(targ.x, xpMoveDuration).SetEase(Ease.Linear))
              .Join(xpTransform.DOLocalMoveY(targ.y, xpMoveDuration).SetEase(selected))
              .OnComplete(() =>
              {
                  xpBarDisplay.AnimateOnXpArrival(xpWorth);
                  pool.EnqueueGameObject(gameObject);
              });
        }
    }
}
