/*
 * Fires a one-shot tutorial event when the hotbar manager sets up a new hand that holds at least
 * one entry.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.UI.Hotbar;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnHandChanged : TutorialReaction
    {
        [SerializeField]
        private EmptyEvent onHandChanged;

        private void OnChanged(List<HandEntry> datas)
        {
            // An empty hand is ignored without consuming Done, so the reaction waits for the first
            // non-empty setup.
            if (datas.Count == 0)
            {
                return;
            }

            if (Done)
            {
                return;
            }

            Done = true;
            onHandChanged.Invoke();
        }

        private void OnEnable()
        {
            Singletons.Get<HotbarManager>().OnNewHandSetup += OnChanged;
        }

        private void OnDisable()
        {
            Singletons.Get<HotbarManager>().OnNewHandSetup -= OnChanged;
        }
    }
}
