// Stand-in for the PlayFab SDK: PlayFab.ClientModels for CloudScript calls (the members the game uses).
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum CloudScriptRevisionOption
    {
        Live,
        Latest,
        Specific,
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
        public object Data;
    }

    /// <summary>
    /// The real SDK result also has an Error member that describes a failed script run; this stub
    /// has none, so a script failure cannot be read from the result.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
        public List<LogStatement> Logs;
    }
}
