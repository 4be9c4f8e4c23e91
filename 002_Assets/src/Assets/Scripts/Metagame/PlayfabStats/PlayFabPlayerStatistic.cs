/*
 * Empty asset type, made from the asset menu as a PlayFab player-stat reference.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Metagame.PlayfabStats
{
	[CreateAssetMenu(menuName = "Data/PlayFab/Player Stat")]
	public class PlayFabPlayerStatistic : DJScriptableObject
	{
	}
}
