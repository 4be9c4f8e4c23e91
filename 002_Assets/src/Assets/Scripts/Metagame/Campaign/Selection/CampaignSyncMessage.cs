/*
 * Network message carrying one tutorial index for the campaign sync.
 */
using UnityEngine.Networking;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    public class CampaignSyncMessage : MessageBase
    {
        public int ID;

        public CampaignSyncMessage(int id)
        {
            ID = id;
        }

        /// <summary>
        /// ReadMessage needs a parameterless constructor to create the message before Deserialize
        /// fills it.
        /// </summary>
        public CampaignSyncMessage()
        {

        }

        public override void Serialize(NetworkWriter writer)
        {
            // The casts are unchecked: -1 goes out as 4294967295 and reads back as -1.
            writer.WritePackedUInt32((uint)ID);
        }

        public override void Deserialize(NetworkReader reader)
        {
            ID = (int)reader.ReadPackedUInt32();
        }
    }
}
