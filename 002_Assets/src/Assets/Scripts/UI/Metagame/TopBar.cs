/*
 * Top bar that slides in and out on the same UICoordinator event that MenuLoader uses for the
 * navigation bar. Its CanvasGroup blocks raycasts only once the show tween completes, and stops
 * blocking as soon as hiding starts.
 */
using Assets.Scripts.UI.Metagame.Menus;
using DG.Tweening;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.UI;

public class TopBar : DJUIBehaviour
{
  protected override void Awake()
  {
    base.Awake();
    Singletons.Depend<UICoordinator>(coordinator =>
      coordinator.OnTopBarActiveChanged += SetTopbarShowing);
  }
  
  protected override void OnDestroy()
  {
    base.OnDestroy();
    Singletons.Depend<UICoordinator>(coordinator =>
      coordinator.OnTopBarActiveChanged -= SetTopbarShowing);
  }


  /// <summary>
  /// Shown at anchored y 0 and hidden at 280, each over 0.25 seconds after the given delay.
  /// </summary>
  private void SetTopbarShowing(bool showing, float delay = 0)
  {
    if (showing)
    {
      ((RectTransform) transform).DOAnchorPosY(0, 0.25f).SetEase(Ease.OutBack).SetDelay(delay).OnComplete(() =>
      {
        GetComponent<CanvasGroup>().blocksRaycasts = true;
      });
    }
    else
    {
      GetComponent<CanvasGroup>().blocksRaycasts = false;
      ((RectTransform) transform).DOAnchorPosY(280, 0.25f).SetEase(Ease.InBack)
        .SetDelay(delay);
    }
  }
}
