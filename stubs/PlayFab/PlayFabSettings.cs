// Stand-in for the PlayFab SDK: PlayFabSettings (only the title the game picks; no address is ever called).
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }
}
