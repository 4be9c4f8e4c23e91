// Stand-in for the PlayFab SDK: PlayFab.SharedModels, the common bases of the request and result models.
namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}
