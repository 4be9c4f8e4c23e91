/*
 * Builds plain http URLs from a host, a port and key-value query parameters.
 */
using RalneVia;
using RalneVia.DJLogging;
using System.Text;

namespace Assets.Scripts.Utilities
{
    public struct QueryParam
    {
        public string Key;
        public string Value;

        public QueryParam(string key, string value)
        {
            Key = key;
            Value = value;
        }

    }

    public static class UrlUtilities
    {
        public static string MakeUrl(string ip, int port, params QueryParam[] queryParams)
        {
            string url = LogFormatter.Format("http://%:%/", ip, port);
            if(queryParams.Length > 0)
            {
                StringBuilder sb = new StringBuilder(url);
                string seperator = "?";
                foreach(var param in queryParams)
                {
                    sb.Append(seperator);
                    seperator = "&";
                    sb.Append(param.Key);
                    sb.Append("=");
                    sb.Append(param.Value);
                }
                url = sb.ToString();
            }
            return url;
        }
    }
}
