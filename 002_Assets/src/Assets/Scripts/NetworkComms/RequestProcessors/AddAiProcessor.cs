/*
 * Exposes an authenticated add-ai endpoint on the HTTP server that adds an AI player to the
 * battle.
 */
using Assets.Scripts.PlayFab;
using RalneVia;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.NetworkComms.RequestProcessors
{
    public class AddAiProcessor : DJBehaviour
    {
        [ComponentRef] private HttpServer server;

        void Start()
        {
            // The request body is only checked for its token; Process ignores it and always
            // returns "OK".
            server.RegisterProcessor<HttpRequest>("add-ai", true, Process);
        }

        // The matchmaker found no opponent: the player plays the AI
        object Process(object o)
        {
            LogInfo("The matchmaker asks for an AI opponent");
            Singletons.Get<BattleDataLoader>().AddAi();
            return "OK";
        }
    }
}
