/*
 * Holds a player's account fields and builds copies of them: New makes an instance and Clone fills
 * it, copying the strings and building TitleInfo through TitleInfo.New.
 */
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class AccountInfo
    {
        public string PlayFabId;
        public string Created;
        public string Username;
        public TitleInfo TitleInfo;

        public void Clone(AccountInfo data)
        {
            PlayFabId = data.PlayFabId;
            Created = data.Created;
            Username = data.Username;
            TitleInfo = DataModels.TitleInfo.New(data.TitleInfo);
        }

        public static AccountInfo New(AccountInfo data)
        {
            var n = new AccountInfo();
            n.Clone(data);
            return n;
        }
    }
}
