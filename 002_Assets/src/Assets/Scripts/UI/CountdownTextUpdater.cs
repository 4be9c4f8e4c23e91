/*
 * Feeds a countdown number into localized text. Awake registers a replacement for the placeholder
 * that returns the current value. Each UpdateNumber stores the number and notifies the
 * localization manager that the placeholder changed. The replacement is unregistered on destroy
 * unless the app is closing.
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.NetworkComms;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class CountdownTextUpdater : DJBehaviour
    {
        [SerializeField]
        private PlaceholderId countDownId;

        [SingletonRef]
        private LocalizationManager localization;

        /// <summary>
        /// Shown as 10 until the first UpdateNumber call.
        /// </summary>
        private int currentValue = 10;
        private int CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
                localization.OnReplacementChanged(countDownId);
            }
        }


        public void UpdateNumber(int num)
        {
            CurrentValue = num;
        }

        protected override void Awake()
        {
            base.Awake();
            localization.RegisterReplacement(countDownId, () => CurrentValue);
        }

        private void OnDestroy()
        {
            if (App.Closing)
                return;

            localization.UnregisterReplacement(countDownId);
        }
    }
}
