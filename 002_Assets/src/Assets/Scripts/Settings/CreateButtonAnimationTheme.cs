/*
 * Drives button states by refreshing the themeable's look and tweening its animation graphic's
 * scale. Normal and highlighted ease back to full size with a strong overshoot, pressed shrinks
 * it, and disabled only refreshes the theme.
 */
using Assets.Scripts.Utilities;
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(fileName = "ButtonAnimationTheme", menuName = "Data/UI/Button Animation Theme")]
public class ButtonAnimationTheme : DJScriptableObject
{
   protected virtual float TransitionDuration => 0.25f;

   public virtual void OnStateNormal(IThemeable themeable)
   {
      themeable.UpdateTheme();  
      themeable.AnimationGraphic.transform.DOScale(1f, TransitionDuration).SetEase(Ease.OutBack, 5f);
   }

   public virtual void OnStateHighlighted(IThemeable themeable)
   {
      themeable.UpdateTheme();
      themeable.AnimationGraphic.transform.DOScale(1f, TransitionDuration).SetEase(Ease.OutBack, 5f);
   }

   public virtual void OnStatePressed(IThemeable themeable)
   {
      themeable.UpdateTheme();
      // Pressed eases to 90 percent without overshoot. The size snaps back only when a normal or
      // highlighted call follows.
      themeable.AnimationGraphic.transform.DOScale(0.9f, TransitionDuration).SetEase(Ease.OutQuad);
   }

   public virtual void OnStateDisabled(IThemeable themeable)
   {
      themeable.UpdateTheme();
   }
}
