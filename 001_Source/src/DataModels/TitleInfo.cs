/*
 * Holds a player's display name, login and creation strings, and ban flag. Clone copies each
 * field, and New returns a fresh copy of the source. Because every field is a string or a bool,
 * the copy shares nothing that can change.
 */
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class TitleInfo
    {
        public string DisplayName;
        public string Origination;
        public string Created;
        public string LastLogin;
        public string FirstLogin;
        public bool isBanned;

        //------------------------------

        public void Clone(TitleInfo data)
        {
            DisplayName = data.DisplayName;
            Origination = data.Origination;
            Created = data.Created;
            LastLogin = data.LastLogin;
            FirstLogin = data.FirstLogin;
            isBanned = data.isBanned;
        }

        //------------------------------

        public static TitleInfo New(TitleInfo data)
        {
            var result = new TitleInfo();
            result.Clone(data);
            return result;
        }
    }
}
