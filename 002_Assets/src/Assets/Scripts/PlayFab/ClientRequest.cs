/*
 * Holds the three secure packet strings that get copied onto outgoing matchmaking requests.
 */
namespace Assets.Scripts.PlayFab
{
	public class ClientRequest
	{
		public string SecurePacketHash;
		public string SecurePacket;
		public string SecurePacketSalt;
	}
}
