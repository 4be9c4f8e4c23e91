/*
 * Renders a countdown as a radial fill, a rotating hand and a whole-second label, colouring the
 * fill by the current speed. Callers start a run with SetMax, then feed the remaining time and
 * speed through SetCurrentValue. At zero, the finish event fires and the visual hides after
 * finishTimeToDisable unless locked. Start hides the visual one frame after wiring the label, and
 * the label reads "x" until the first second is known.
 */
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Utilities.Extensions;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Display
{
    [AbilityTag]
    public partial class TimerUIDisplay : UI.Display
    {
        [Space, Header("Colours")]
        [SerializeField] private Color normalSpeedColor;
        [SerializeField] private Color fastSpeedColor;
        [SerializeField] private Color slowSpeedColor;
        [SerializeField] private SpriteRenderer radialFillVisual;
        [SerializeField] private GameObject visual;
        [SerializeField] private GameObject timerHand;

        [Space, Header("Localization")]
        [SerializeField] private PlaceholderId dynamicValueId;
        [SerializeField] private LocalizedTextSetter timer;

        [SerializeField] private float finishTimeToDisable;

        [SerializeField] private Animator anim;
        
        [SerializeField] private EmptyEvent onStart;
        [SerializeField] private EmptyEvent onSecondChange;
        [SerializeField] private EmptyEvent onFinish;

        private float totalTime;

        private int previousSecond;

        private bool locked;

        private IEnumerator Start()
        {
            base.Start();
            anim.Play("Inactive");
            // Updating with zero delta applies the Inactive state immediately rather than on the
            // next animator tick.
            anim.Update(0);

            // The label pulls its value through this delegate, so it changes only when
            // OnUpdateLocalization is called.
            timer.LocalPlaceholderMap[dynamicValueId] = GetCurrentValue;
            yield return null;
            visual.SetActive(false);
        }

        private object GetCurrentValue()
        {
            if (previousSecond >= 0) return previousSecond;
            return "x";
        }

        public void SetMax(float max)
        {
            // Stops a pending Finish from an earlier run, so it cannot hide this run's visual.
            StopAllCoroutines();
            visual.SetActive(true);
            enabled = true;
            onStart.Invoke();
            // -1 makes GetCurrentValue return "x" and ensures the first SetCurrentValue counts as
            // a second change.
            previousSecond = -1;
            totalTime = max;
        }

        public void SetCurrentValue(float value, float speed)
        {
            // The fraction elapsed is remapped into the 0 to 0.85 range before being used as the
            // material's cutoff.
            float filled = 1f - (value / totalTime);
            filled = filled.Map(0, 1, 0, .85f);
            radialFillVisual.material.SetFloat("_Cutoff", filled);

            var scale = transform.localScale.x;
            // Example: 3 of 10 seconds left gives 0.7 elapsed and a hand angle of -252 degrees at
            // scale 1. A negative x scale reverses the turn direction.
            var angle = (1f - (value / totalTime)) * -360f * scale;
            timerHand.transform.eulerAngles = new Vector3(0, 0, angle);

            Color speedColor;
            if (speed < 1)
            {
                // Below normal speed, 0..1 is remapped to -1..1 and Color.Lerp clamps it, so
                // speeds up to 0.5 show the slow colour and 0.75 sits halfway.
                speed = speed.Map(0, 1, -1, 1);
                speedColor = Color.Lerp(slowSpeedColor, normalSpeedColor, speed);
            }
            else if (speed > 1)
            {
                // Above normal speed, the excess over 1 is the blend, so 1.5 is halfway and 2 or
                // more is fully the fast colour.
                speed--;
                speedColor = Color.Lerp(normalSpeedColor, fastSpeedColor, speed);
            }
            else
            {
                speedColor = normalSpeedColor;
            }

            radialFillVisual.material.SetColor("_Color", speedColor);

            // Coroutines need an active component, so the finish is skipped while disabled.
            if (value <= 0 && isActiveAndEnabled)
            {
                StartCoroutine(Finish());
            }

            // The label and event update only when the floored second changes, for example 2.9 to
            // 2.4 does nothing. Negative values show as 0.
            var second = Mathf.FloorToInt(value);
            if (second != previousSecond)
            {
                second = Mathf.Max(second, 0);
                previousSecond = second;
                timer.OnUpdateLocalization();
                onSecondChange.Invoke();
            }
        }

        private IEnumerator Finish()
        {
            onFinish.Invoke();
            yield return new WaitForSeconds(finishTimeToDisable);
            if (!locked) visual.SetActive(false);
        }
    }
}
