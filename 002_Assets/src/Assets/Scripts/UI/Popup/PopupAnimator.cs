/*
 * Slides and fades a popup in from the left and out to the right with DOTween, and keeps input
 * blocked until the entrance ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RalneVia;

[RequireComponent(typeof(CanvasGroup))]
public class PopupAnimator : DJUIBehaviour {
    private const float DURATION = 1f/3f;
    private const float FADE_DURATION = 2f/15f;
    private const float DELTA_X = 590f;
    private const float ELASTIC_AMPLITUDE = 2.5f;
    private const float ELASTIC_PERIOD = -0.2f;

    private CanvasGroup canvasGroup;

    private CanvasGroup CanvasGroup {
        get {
            if (canvasGroup == null) {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            return canvasGroup;
        }
    }

    public void Show(System.Action OnComplete = null)
    {
        CanvasGroup.alpha = 0;
        transform.SetLocalX(0);
        gameObject.SetActive(true);
        CanvasGroup.blocksRaycasts = false;
        CanvasGroup.DOFade(1, FADE_DURATION).SetEase(Ease.Linear);
        // From() tweens from x = -590 to the 0 set above; raycasts come back only after the
        // elastic move settles.
        transform.DOLocalMoveX(-DELTA_X, DURATION).From().SetEase(Ease.OutElastic, ELASTIC_AMPLITUDE, ELASTIC_PERIOD).OnComplete(() => {
            CanvasGroup.blocksRaycasts = true;
            if (OnComplete != null) OnComplete();
        });
    }

    public void Hide(System.Action OnComplete) {
        CanvasGroup.blocksRaycasts = false;
        // The 0.2 s delay plus the 2/15 s fade ends at 1/3 s, the same moment the InBack slide
        // finishes and the object is deactivated.
        CanvasGroup.DOFade(0, FADE_DURATION).SetEase(Ease.Linear).SetDelay(0.2f);
        transform.DOLocalMoveX(DELTA_X, DURATION).SetEase(Ease.InBack).OnComplete(() => {
            gameObject.SetActive(false);
            if (OnComplete != null) OnComplete();
        });
    }
}
