/*
 * Plays a pop-in message animation: the scale starts at zero, overshoots to the punch scale,
 * settles to one, holds, then shrinks back to zero.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class BattleMessageTweener : DJBehaviour
    {
        [SerializeField, Header("Tweening Properties"), Space] private float targetPunchUpScale = 1.25f;
        [SerializeField] private float timeToReachTargetPunchUpScale = .2f;
        [SerializeField] private float timeToReachNormalScale = .1f;
        [SerializeField] private float timeBetweenHiding = 1f;
        [SerializeField] private float timeToHide = .2f;
        
        public void PlayAnimation()
        {
            transform.localScale = Vector3.zero;
            // With the defaults the sequence runs 0.2s up to 1.25, 0.1s to 1, holds 1s, then 0.2s
            // to 0, 1.5s in all.
            DOTween.Sequence()
                .Append(transform.DOScale(targetPunchUpScale, timeToReachTargetPunchUpScale))
                .Append(transform.DOScale(1, timeToReachNormalScale))
                .AppendInterval(timeBetweenHiding)
                .Append(transform.DOScale(0, timeToHide));
        }
    }
}
