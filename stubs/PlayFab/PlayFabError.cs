// Stand-in for the PlayFab SDK: the error handed to a call's error callback, and the error codes the game and the stand-in backend use.
using System.Collections.Generic;
using System.Text;

namespace PlayFab
{
    /// <summary>
    /// These codes are numbered from zero by declaration order. The SDK's codes carry fixed numbers
    /// instead, such as Success = 0 and InvalidParams = 1000.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown,
        Success,
        ServiceUnavailable,
        NotAuthenticated,
        InvalidParams,
        AccountNotFound,
        AccountNotLinked,
        LinkedAccountAlreadyClaimed,
        NameNotAvailable,
        ProfaneDisplayName,
        ItemNotFound,
        StoreNotFound,
        WrongVirtualCurrency,
        WrongPrice,
        InsufficientFunds,
        StatisticNotFound,
        InvalidReceipt,
        CloudScriptNotFound,
        JavascriptException,
        InvalidSessionTicket,
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public string GenerateErrorReport()
        {
            var sb = new StringBuilder();
            sb.Append(Error).Append(" (").Append(HttpCode).Append(' ').Append(HttpStatus).Append("): ").Append(ErrorMessage);
            if (ErrorDetails != null)
                foreach (var pair in ErrorDetails)
                    sb.Append('\n').Append(pair.Key).Append(": ").Append(string.Join(", ", pair.Value));
            return sb.ToString();
        }

        public override string ToString()
        {
            return GenerateErrorReport();
        }
    }
}
