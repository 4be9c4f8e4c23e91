/*
 * Spawns floating numbers for an entity's health changes on network clients. Damage reported by
 * Health creates a negative pop-up in damageColor at once. Heal deltas from SyncHealFloat are
 * summed into totalChange and flushed as one positive pop-up in healColor every waitTime seconds,
 * and Update counts time only while a heal total is pending.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Healths;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Display
{
    public partial class HealthChangedPopupDisplay : DJBehaviour
    {
        [SingletonRef] private LocalizationManager localization;

        [SerializeField] private Color damageColor = Color.red;
        [SerializeField] private Color healColor = Color.green;

        [SerializeField] private float waitTime = 1;

        [SerializeField] private GameObject healthPopupPrefab;

        private float totalChange;

        private float counter;

        private bool counterInit;

        protected override void Awake()
        {
            base.Awake();

            if (NetworkClient.active)
            {
                GetComponent<SyncHealFloat>().ValueDeltaUpdate.Add(value =>
                {
                    // The first delta reported is swallowed and never shown.
                    if (!counterInit)
                    {
                        counterInit = true;
                        return;
                    }

                    HealthPopUp(value);
                });

                GetComponent<Health>().OnDamage.Add(value =>
                {
                    // Damage is rounded and negated; for example, 12.6 damage shows as -13.
                    CreatePopup(-Mathf.RoundToInt(value));
                });
            }
        }

        private void Update()
        {
            if(Math.Abs(totalChange) < 0.0001f) return;

            counter += Time.deltaTime;
            if (counter >= waitTime)
            {
                // Subtracting instead of zeroing carries any overshoot into the next interval.
                counter -= waitTime;

                // Totals that round to zero, such as 0.4, are dropped without a pop-up.
                if(Mathf.RoundToInt(totalChange) != 0)
                    CreatePopup(Mathf.RoundToInt(totalChange));

                totalChange = 0;
            }
        }

        private void CreatePopup(int value)
        {
            var display = Instantiate(healthPopupPrefab, transform.position, Quaternion.identity);
            var changeText = display.GetComponentInChildren<LocalizedTextSetter>();
            // The pop-up instance itself stays in the scene even when this early return is taken.
            if (changeText == null)
            {
                LogWarning("healthText was null. The entity was probably being destroyed.");
                return;
            }

            var valueString = localization.GetLocalizedStringFromNumber(value, "N0");
            // Zero takes the damage colour and gets no plus sign.
            if (value > 0)
            {
                valueString = "+" + valueString;

                changeText.Text.color = healColor;
            }
            else
            {
                changeText.Text.color = damageColor;
            }

            changeText.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => valueString);
        }

        public void HealthPopUp(float healthChangedAmount)
        {
            // Only positive amounts on an active object accumulate; for example, heals of 0.3, 0.3
            // and 0.5 inside one interval show as a single +1.
            if(healthChangedAmount <= 0 || !gameObject.activeInHierarchy) return;

            totalChange += healthChangedAmount;
        }
    }
}
