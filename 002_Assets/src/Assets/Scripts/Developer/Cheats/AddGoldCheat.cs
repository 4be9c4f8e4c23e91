/*
 * Developer cheat that, when activated, adds a serialized amount of currency (100 by default) to
 * the player's PlayerCurrency component.
 */
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Utilities.ComponentFiltering;
using UnityEngine;

namespace Assets.Scripts.Developer.Cheats
{
    [DeveloperCheatTag]
    public class AddGoldCheat : CheatBase
    {
        [SerializeField]
        private int addAmount = 100;

        protected override void Activate()
        {
            Player.Player.GetComponent<PlayerCurrency>().Add(addAmount);
        }
    }
}
