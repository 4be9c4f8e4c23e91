/*
 * Declares a tower component with no fields or methods of its own, so attaching it adds only what
 * its DJBehaviour base provides.
 */
using UnityEngine;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Battles.Players;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using UnityEngine.UI;
using Assets.Scripts.Utilities.Activating;
using Assets.Scripts.UI.NestedUIFramework;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.Towers
{
	public class PullCollider : DJBehaviour
    {
    }
}
