/*
 * A tab screen that slides sideways by moving its RectTransform's x anchors and switches the look
 * of the navigation button that MenuLoader assigns to it. Slide replaces any running slide
 * coroutine. StartSlide eases the anchors toward their targets each frame and can deactivate the
 * object once anchorMin.x arrives.
 */
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.Menus
{
  public class Menu : DJBehaviour
  {
    [SerializeField] private ContentId label;
    [SerializeField] private Sprite icon;

    [HideInInspector] public MenuButton MenuButton;
    [ComponentRef] private RectTransform tf;



    public ContentId Label => label;
    public Sprite Icon => icon;

    private Coroutine slideCoroutine;

    public void AnimationButtons(bool hideAfterDone)
    {
      if (MenuButton)
        if (hideAfterDone)
          MenuButton.SetInactive();
        else
          MenuButton.SetActive();
    }

    public void Slide(bool hideAfterDone, float minX, float maxX, float speed)
    {
      // Stopping the previous slide keeps two coroutines from writing the anchors in opposite
      // directions.
      if (slideCoroutine != null)
      {
        StopCoroutine(slideCoroutine);
      }

      slideCoroutine = StartCoroutine(StartSlide(hideAfterDone, minX, maxX, speed));
    }

    private IEnumerator StartSlide(bool hideAfterDone, float minX, float maxX, float speed)
    {
      // Closes a fixed fraction of the gap each frame: with speed 10 and a 0.02 fixed step, each
      // frame closes 20%, so 1 becomes 0.8, then 0.64. The loop checks only anchorMin.x.
      while (Mathf.Abs(minX - tf.anchorMin.x) > 0.001f)
      {
        var anchorMin = tf.anchorMin;
        var anchorMax = tf.anchorMax;
        anchorMin.x = Mathf.Lerp(anchorMin.x, minX, speed * Time.fixedDeltaTime);
        anchorMax.x = Mathf.Lerp(anchorMax.x, maxX, speed * Time.fixedDeltaTime);
        tf.anchorMin = anchorMin;
        tf.anchorMax = anchorMax;
        yield return null;
      }

      if (hideAfterDone)
      {
        Hide();
      }

      slideCoroutine = null;
    }

    private void Hide()
    {
      gameObject.SetActive(false);
    }
  }
}
