/*
 * Drives one AI player on the server; on clients, Start disables it. Update waits until a
 * Definition and a Player exist, then calls Setup once, since Difficulty stays null until then.
 * After that it tops up the player's gold at the difficulty's cheat rate once the match has
 * started, and ticks the behaviour copy. Setup turns the definition's JSON difficulty levels into
 * one interpolated difficulty.
 */
using System;
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.PlayFab;
using global::PlayFab.Json;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players.Ai
{
    public class ScriptedAi : DJBehaviour
    {
        [NonSerialized]
        public ScriptedAiDefinition Definition;

        [ComponentRef]
        private PlayerReference playerReference;
        [NonSerialized]
        public AiDifficultyDefinition Difficulty;

        private ScriptedAiBehaviour behaviour;
        private float cheatMoney;

        /// <summary>The AI's player object (its gold, hand and dropper).</summary>
        public GameObject Player { get { return playerReference.Player; } }

        private void Start()
        {
            if (!NetworkServer.active)
            {
                enabled = false;
            }
        }

        // On the server, once the AI is given its definition: the difficulty of the definition's levels interpolated by the
        // opponent's rating, then the definition's behaviour, a copy of its own for this AI, run each frame
        private void Setup()
        {
            if (Definition.Json != null)
            {
                AiDifficultyDefinition[] levels = JsonWrapper.DeserializeObject<AiDifficultyDefinition[]>(Definition.Json.text).OrderBy(d => d.MmrMinimum).ToArray();
                int mmr = BattleDataLoader.AiRequest.PlayerMmr;
                // Levels are sorted by MmrMinimum, and top is the first level above the mmr. For
                // example, minimums 0, 1000 and 2000 with mmr 1500 give bottom 1, top 2 and
                // interpolation 0.5; mmr 2500 takes the branch below and uses level 2 alone. At
                // least one level is needed.
                int top = Mathf.Max(0, Array.FindIndex(levels, d => d.MmrMinimum > mmr));
                int bottom = Mathf.Max(0, top - 1);
                if (levels[levels.Length - 1].MmrMinimum <= mmr)
                {
                    bottom = top = levels.Length - 1;
                }
                float interpolation = top == bottom ? 0 : Mathf.InverseLerp(levels[bottom].MmrMinimum, levels[top].MmrMinimum, mmr);
                Difficulty = new AiDifficultyDefinition(interpolation, levels[bottom], levels[top]);
            }
            else
            {
                Difficulty = new AiDifficultyDefinition();
            }
            if (Definition.Behaviour != null)
            {
                // Instantiate gives this AI its own copy, so the behaviour's fields are not shared
                // with other AIs using the same asset.
                behaviour = Instantiate(Definition.Behaviour);
                behaviour.Begin(this);
            }
        }

        private void Update()
        {
            if (Definition == null || Player == null)
            {
                return;
            }
            if (Difficulty == null)
            {
                Setup();
            }
            if (Difficulty.CheatMoneyPerSecond > 0 && Singletons.Get<GameLifeCycle>().OnMatchStart.Fired)
            {
                // Fractions build up across frames; only the whole part is added and the remainder
                // is kept. For example, 0.5 per second adds 1 gold about every 2 seconds.
                cheatMoney += Difficulty.CheatMoneyPerSecond * Time.deltaTime;
                if (cheatMoney >= 1)
                {
                    Player.GetComponent<PlayerCurrency>().Add((int)cheatMoney);
                    cheatMoney -= (int)cheatMoney;
                }
            }
            if (behaviour != null)
            {
                behaviour.Tick(this);
            }
        }
    }
}
