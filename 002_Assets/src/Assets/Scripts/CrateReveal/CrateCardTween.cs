/*
 * Plays the DOTween animations of a crate reward card: flying it in with a squash-and-stretch,
 * flipping the backing to reveal the front, punching the texts, progress bar and messages into
 * view, and shrinking it away. ResetTweenProperties puts every part back into the hidden starting
 * state. Awake, AnimateCardOut and both hide callbacks call it, so each reveal starts from the
 * same pose. AnimateCardOut records whether the card is an unlock, and TweenTexts reads that flag
 * later, so the fly-in must come before the text tweens. AnimateProgressBarOut returns its
 * Sequence so that a caller can wait for it.
 */
using DG.Tweening;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.CrateReveal
{
  public partial class CrateCardTween : DJBehaviour
  {
    [SerializeField] private float yTarget;
    [SerializeField] private float xTarget;
    [SerializeField] float yOffset;
    /// <summary>
    /// Set by AnimateCardOut, cleared by ResetTweenProperties, and read by TweenTexts to decide
    /// whether the unlock message punches in.
    /// </summary>
    bool markedAsUnlocked = false;

    [Space, Header("Tween Rotation")]
    [SerializeField] private float backingTargetXScale;
    [SerializeField] private Vector2 startingPosition;
    /// <summary>
    /// Used as the front's starting local scale, (0.2, 1), so the front begins narrow and
    /// DoCardFlip widens it to x = 1.
    /// </summary>
    [SerializeField] private Vector2 backingEndRotation;
    [SerializeField] private GameObject cardBacking;
    [SerializeField] private GameObject cardFront;
    /// <summary>
    /// Sets default timings and scales. Unity replaces serialized fields with their saved inspector
    /// values after construction, so these defaults only show where no value was saved.
    /// timeBeforeFlippingBacking, backingFlipTime and iconFlipTime get no default here and start at
    /// 0.
    /// </summary>
    public CrateCardTween()
    {
      startingPosition = new Vector2(-400, -100);
      backingTargetXScale = 0.2f;
      backingEndRotation = new Vector2(0.2f, 1f);
      timeToTweenCardInToPosition = 0.3f;
      timeToHideCard = 0.4f;
      timeToHideCardQuick = 0.1f;
      textTargetScale = 1.2f;
      textScaleUpDuration = 0.2f;
      textScaleDownDuration = 0.1f;
      titleDelay = 0.15f;
      desciptionDelay = 0.3f;

      // Upgrade Message
      upgradeMessageTargetScale = 1.2f;
      upgradeMessagePunchUpDuration = 0.2f;
      upgradeMessagePunchDownDuration = 0.1f;

      // Unlock Message
      unlockMessageTargetScale = 1.2f;
      unlockMessagePunchUpDuration = 0.2f;
      unlockMessagePunchDownDuration = 0.1f;

      // Progress Bar
      progressBarTargetScale = 1.2f;
      progressBarPunchUpDuration = 0.2f;
      progressBarPunchDownDuration = 0.1f;
    }
    [Space, Header("Tween Timing")]
    [SerializeField] private float timeToTweenCardInToPosition;
    [SerializeField] private float timeBeforeFlippingBacking;
    [SerializeField] private float backingFlipTime;
    [SerializeField] private float iconFlipTime;
    [SerializeField] private float timeToHideCard;
    [SerializeField] private float timeToHideCardQuick;

    [Space, Header("Text Tweens")]
    [SerializeField] private float textTargetScale;
    [SerializeField] private float textScaleUpDuration;
    [SerializeField] private float textScaleDownDuration;
    [SerializeField] private float titleDelay;
    [SerializeField] private float desciptionDelay;

    [Space, Header("Upgrade Message Related")]
    [SerializeField] private float upgradeMessageTargetScale;
    [SerializeField] private float upgradeMessagePunchUpDuration;
    [SerializeField] private float upgradeMessagePunchDownDuration;

    [Header("Unlock Message Related")]
    [Space]
    [SerializeField] private float unlockMessageTargetScale;
    [SerializeField] private float unlockMessagePunchUpDuration;
    [SerializeField] private float unlockMessagePunchDownDuration;

    [Header("Progress Bar Related")]
    [Space]
    [SerializeField] private Transform progressBarTransform;
    [SerializeField] private float progressBarTargetScale;
    [SerializeField] private float progressBarPunchUpDuration;
    [SerializeField] private float progressBarPunchDownDuration;

    [SerializeField] private Transform cardTitleTransform;
    [SerializeField] private Transform cardDescriptionTransform;
    [SerializeField] private Transform cardRewardAmountTransform;
    [SerializeField] private Transform unlockMessageTransform;
    [SerializeField] private Transform upgradeMessageTransform;
    [SerializeField] private Transform cardVisualContainer;


    /// <summary>
    /// Resets on Awake so the card starts invisible (root scale zero) and showing its backing.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      ResetTweenProperties();
    }

    /// <summary>
    /// Hidden pose: the root and every text, message and bar transform have scale zero, the backing
    /// is active at full scale, and the front is inactive at its narrow starting scale. The card
    /// sits at startingPosition. The punch tweens depend on starting from zero, so each one reads
    /// as 0 to 1.2 to 1.
    /// </summary>
    public void ResetTweenProperties()
    {
      markedAsUnlocked = false;

      transform.localScale = Vector3.zero;
      cardBacking.SetActive(true);
      cardFront.SetActive(false);

      cardVisualContainer.transform.localScale = Vector3.one;

      progressBarTransform.localScale = Vector3.zero;
      cardBacking.transform.localScale = Vector2.one;
      cardFront.transform.localScale = backingEndRotation;
      cardTitleTransform.localScale = Vector3.zero;
      cardDescriptionTransform.localScale = Vector3.zero;
      cardRewardAmountTransform.localScale = Vector3.zero;
      upgradeMessageTransform.localScale = Vector3.zero;
      unlockMessageTransform.localScale = Vector3.zero;
      // Requires a RectTransform on this object; the card returns to its fly-in start point here.
      GetComponent<RectTransform>().anchoredPosition = startingPosition;
    }

    public void HideCard()
    {
      Sequence seq = DOTween.Sequence();
      // Append returns the Sequence, so OnComplete is on the whole sequence and the reset runs
      // only after the shrink finishes.
      seq.Append(transform.DOScale(0, timeToHideCard)).OnComplete(() =>
      {
        ResetTweenProperties();
      });
    }

    public void QuickHideCard()
    {
      Sequence seq = DOTween.Sequence();
      // Same as HideCard but uses the shorter duration (default 0.1 s instead of 0.4 s).
      seq.Append(transform.DOScale(0, timeToHideCardQuick)).OnComplete(() =>
      {
        ResetTweenProperties();
      });
    }

    /// <summary>
    /// Runs independent sequences in parallel. The reward amount punches at once, the title after
    /// titleDelay (0.15 s) and the description after desciptionDelay (0.3 s). Each grows to
    /// textTargetScale over 0.2 s and then settles to 1 over 0.1 s. The unlock message joins in
    /// only for cards marked as unlocked.
    /// </summary>
    public void TweenTexts()
    {
      Sequence seq = DOTween.Sequence();
      seq.Append(cardRewardAmountTransform.DOScale(textTargetScale, textScaleUpDuration));
      seq.Append(cardRewardAmountTransform.DOScale(1, textScaleDownDuration));

      if (markedAsUnlocked)
      {
        Sequence seq2 = DOTween.Sequence();
        seq2.Append(unlockMessageTransform.DOScale(unlockMessageTargetScale, unlockMessagePunchUpDuration));
        seq2.Append(unlockMessageTransform.DOScale(1, unlockMessagePunchDownDuration));
      }

      Sequence seq3 = DOTween.Sequence();
      seq3.AppendInterval(titleDelay);
      seq3.Append(cardTitleTransform.DOScale(textTargetScale, textScaleUpDuration));
      seq3.Append(cardTitleTransform.DOScale(1, textScaleDownDuration));

      Sequence seq4 = DOTween.Sequence();
      seq4.AppendInterval(desciptionDelay);
      seq4.Append(cardDescriptionTransform.DOScale(textTargetScale, textScaleUpDuration));
      seq4.Append(cardDescriptionTransform.DOScale(1, textScaleDownDuration));
    }

    /// <summary>
    /// The first half narrows the backing with an ease-in. When that sequence completes, the
    /// backing and front are swapped and the front widens from its narrow start to x = 1 with an
    /// ease-out, so the two halves look like a single flip.
    /// </summary>
    public void DoCardFlip()
    {
      Sequence seq = DOTween.Sequence();
      seq.AppendInterval(timeBeforeFlippingBacking);
      seq.Append(cardBacking.transform.DOScaleX(backingTargetXScale, backingFlipTime).SetEase(Ease.InCirc)).OnComplete(() =>
      {
        cardBacking.SetActive(false);
        cardFront.SetActive(true);

        Sequence seq2 = DOTween.Sequence();
        seq2.Append(cardFront.transform.DOScaleX(1, iconFlipTime).SetEase(Ease.OutCirc));
      });
    }

    /// <summary>
    /// Resets first so a reused card always flies in from startingPosition at zero scale.
    /// </summary>
    public Sequence AnimateCardOut(Vector2 target, bool unlocked = false)
    {
      ResetTweenProperties();
      markedAsUnlocked = unlocked;

      Sequence seq = DOTween.Sequence();
      // Scale and position tween together; x moves linearly while y eases out cubically, so the
      // path bends instead of running straight.
      seq.Append(transform.DOScale(1, timeToTweenCardInToPosition));
      seq.Join(GetComponent<RectTransform>().DOAnchorPosX(target.x, timeToTweenCardInToPosition).SetEase(Ease.Linear));
      seq.Join(GetComponent<RectTransform>().DOAnchorPosY(target.y, timeToTweenCardInToPosition).SetEase(Ease.OutCubic));
      // Squash and stretch after landing: 1.1 by 0.9, then 0.9 by 1.1, then back to 1. This adds
      // 0.1 + 0.1 + 0.05 = 0.25 s, so with the 0.3 s default the whole sequence lasts 0.55 s.
      seq.Append(cardVisualContainer.DOScaleX(1.1f, 0.1f)).Join(cardVisualContainer.DOScaleY(0.9f, 0.1f));
      seq.Append(cardVisualContainer.DOScaleX(0.9f, 0.1f)).Join(cardVisualContainer.DOScaleY(1.1f, 0.1f));
      seq.Append(cardVisualContainer.DOScaleX(1f, 0.05f)).Join(cardVisualContainer.DOScaleY(1f, 0.05f));

      // The Sequence is returned so callers can wait on or chain after the fly-in.
      return seq.OnComplete(() =>
      {
      });
    }

    /// <summary>
    /// Punches the upgrade message from its reset scale of zero to 1.2 and then to 1; CrateCard
    /// calls this when the new count reaches the upgrade threshold.
    /// </summary>
    public void AnimateOutUpgradeMessage()
    {
      Sequence seq = DOTween.Sequence();
      seq.Append(upgradeMessageTransform.DOScale(upgradeMessageTargetScale, upgradeMessagePunchUpDuration));
      seq.Append(upgradeMessageTransform.DOScale(1, upgradeMessagePunchDownDuration));
    }

    /// <summary>
    /// Returns the Sequence so CrateCard's coroutine can yield on WaitForCompletion before starting
    /// the bar lerp.
    /// </summary>
    public Sequence AnimateProgressBarOut()
    {
      Sequence seq = DOTween.Sequence();
      seq.Append(progressBarTransform.DOScale(progressBarTargetScale, progressBarPunchUpDuration));
      seq.Append(progressBarTransform.DOScale(1, progressBarPunchDownDuration));
      return seq;
    }
  }
}
