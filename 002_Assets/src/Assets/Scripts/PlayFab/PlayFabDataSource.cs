/*
 * Holds a PlayFab title ID and a matchmaking address set in the inspector, exposed to code only
 * through read-only properties.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.PlayFab
{
	[CreateAssetMenu(fileName = "PlayFabDataSource", menuName = "Data/PlayFab/PlayFabDataSource")]
	public class PlayFabDataSource : DJScriptableObject
	{
		[SerializeField]
		private string titleId;
		public string TitleId { get { return titleId; } }

		[SerializeField]
		private string matchmakingAddress;
		public string MatchmakingAddress { get { return matchmakingAddress; } }
	}
}
