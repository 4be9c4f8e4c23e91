/*
 * Gives a transform a quick grow-and-settle pulse with DOTween, plus helpers to snap or test its
 * uniform scale.
 */
using DG.Tweening;
using UnityEngine;

public class PunchScaleTween : MonoBehaviour
{
    [SerializeField] private float punchScale = 1.1f;
    [SerializeField] private float animationDuration = 0.1f;

    public void Play()
    {
        // Grows to punchScale and then returns to 1, each step taking animationDuration; with the
        // defaults that is 1.1 over 0.1 s and back over 0.1 s.
        DOTween.Sequence()
            .Append(transform.DOScale(punchScale, animationDuration))
            .Append(transform.DOScale(1, animationDuration));
    }
    public void Play(float delay)
    {
        DOTween.Sequence()
            .AppendInterval(delay)
            .Append(transform.DOScale(punchScale, animationDuration))
            .Append(transform.DOScale(1, animationDuration));
    }
    public void ZeroOut()
    {
        transform.localScale = Vector3.zero;
    }

    public void SetScale(float val)
    {
        transform.localScale = new Vector3(val, val, val);
    }

    public bool IsAtNormalScale()
    {
        return Mathf.Abs(transform.localScale.x - 1) < 0.01f;
    }
}
