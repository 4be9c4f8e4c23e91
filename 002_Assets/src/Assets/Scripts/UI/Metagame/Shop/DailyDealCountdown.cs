/*
 * Counts down to the daily deal rotation and shows hours, minutes and seconds in a localized text,
 * refreshing it only when the shown numbers change.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.Utilities;
using RalneVia;
using HeliumMetagame.Util;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.Shop {
    public class DailyDealCountdown : DJBehaviour {
        [ComponentRef] private LocalizedTextSetter localizedTextSetter;

        private HoursMinutesSeconds timeToRotation;
        private DateTime rotationTime;
        int hours;
        int minutes;
        int seconds;

        protected override void Awake() {
            base.Awake();
            // Awake registers providers that read the fields below, so the text always shows the
            // latest values Update stored.
            localizedTextSetter.LocalPlaceholderMap[PlaceholderId.Hours] = () => hours;
            localizedTextSetter.LocalPlaceholderMap[PlaceholderId.Minutes] = () => minutes;
            localizedTextSetter.LocalPlaceholderMap[PlaceholderId.Seconds] = () => seconds;
        }
        void Start() {
            // The rotation time comes from title data as text; DateTime.Parse throws if it cannot
            // be parsed.
            rotationTime = DateTime.Parse(ClientPlayerLoader.Player.TitleData.DailyDealRotation);
        }
        void Update() {
            // The difference between the converted rotation time and the current time is turned
            // into hours, minutes and seconds.
            timeToRotation = DJTimeUtil.GetHMSFromSeconds(TimeUtil.GetLocalUTCNow(rotationTime.ToUniversalTime()) - TimeUtil.GetTime());
            // The fields start at zero, so the first frame with a remaining time other than 0:0:0
            // triggers a refresh; later frames refresh at most once per change in the shown
            // numbers.
            if(timeToRotation.Hours != hours || timeToRotation.Minutes != minutes || timeToRotation.Seconds != seconds) {
                hours = timeToRotation.Hours;
                minutes = timeToRotation.Minutes;
                seconds = timeToRotation.Seconds;
                localizedTextSetter.OnUpdateLocalization();
            }
        }
    }
}
