/*
 * Animates a build marker's scale. Show starts the start curve, and Update stays idle until then.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement {
  public class BuildDotVisual : DJBehaviour {
    [SerializeField]
    private AnimationCurve startCurve;
    [SerializeField]
    private AnimationCurve pulseCurve;
    [SerializeField]
    private float iconScale;
    [SerializeField]
    private float startSpeed;
    [SerializeField]
    private float pulseSpeed;

    float currentTime;
    AnimationCurve currentCurve;

    public void Show() {
      transform.localScale = new Vector3(iconScale, iconScale, 1);
      currentTime = 0;
      currentCurve = startCurve;
    }

    /// <summary>
    /// Time advances by the current curve's speed and wraps past 1, switching to the looping pulse
    /// curve. For example, startSpeed 2 and a 0.6 s frame give 1.2, so the marker evaluates
    /// pulseCurve at 0.2.
    /// </summary>
    void Update() {
      if (currentCurve == null) return;
      var cSpeed = currentCurve == startCurve ? startSpeed : pulseSpeed;
      currentTime += Time.deltaTime * cSpeed;
      while (currentTime >= 1) {
        currentTime--;
        if (currentCurve == startCurve)
          currentCurve = pulseCurve;
      }
      var s = iconScale * currentCurve.Evaluate(currentTime);
      transform.localScale = new Vector3(s, s, 1);
    }
  }
}
