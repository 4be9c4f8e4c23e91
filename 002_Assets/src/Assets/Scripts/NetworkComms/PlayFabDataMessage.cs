/*
 * A network message carrying a client's chosen map, deck index and secure packet to the server.
 */
using Assets.Scripts.PlayFab;
using UnityEngine.Networking;

namespace Assets.Scripts.NetworkComms
{
    public class PlayFabDataMessage : MessageBase
    {
        public string SelectedMap;
        public int RequestedDeck;
        public ClientRequest SecurePacket;

        /// <summary>
        /// The parameterless constructor lets the networking layer create an empty message before
        /// calling Deserialize.
        /// </summary>
        public PlayFabDataMessage() { }
        public PlayFabDataMessage(ClientRequest securePacket, string map, int deck)
        {
            SecurePacket = securePacket;
            SelectedMap = map;
            RequestedDeck = deck;
        }

        /// <summary>
        /// Reads fields in exactly the order Serialize writes them: map, deck, packet, hash, salt.
        /// Changing one side without the other corrupts every later field.
        /// </summary>
        public override void Deserialize(NetworkReader reader)
        {
            SelectedMap = reader.ReadString();
            RequestedDeck = reader.ReadInt32();

            SecurePacket = new ClientRequest()
            {
                SecurePacket = reader.ReadString(),
                SecurePacketHash = reader.ReadString(),
                SecurePacketSalt = reader.ReadString()
            };
        }

        /// <summary>
        /// SecurePacket must be set before sending, because its three strings are read here.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(SelectedMap);
            writer.Write(RequestedDeck);
            writer.Write(SecurePacket.SecurePacket);
            writer.Write(SecurePacket.SecurePacketHash);
            writer.Write(SecurePacket.SecurePacketSalt);
        }
    }
}
