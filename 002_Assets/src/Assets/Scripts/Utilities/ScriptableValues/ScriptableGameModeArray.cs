using Assets.Scripts.Battles.MatchManagement.GameModes;
using UnityEngine;

namespace Assets.Scripts.Utilities.ScriptableValues
{
	/// <summary>
	/// An array of game modes
	/// </summary>
	[CreateAssetMenu(fileName = "GameModeArray", menuName = "Data/GameModeArray")]
	public class ScriptableGameModeArray : ScriptableArray<GameMode> { }
}
