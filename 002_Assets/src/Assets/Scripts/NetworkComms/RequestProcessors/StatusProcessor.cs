/*
 * Registers an unauthenticated status endpoint that answers "OK" to any request, ignoring its body
 * apart from parsing it.
 */
using RalneVia;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.NetworkComms.RequestProcessors
{
    public class StatusProcessor : DJBehaviour
    {
        [ComponentRef] private HttpServer server;

        void Start()
        {
            server.RegisterProcessor("status", false, (HttpRequest o) =>
            {
                LogInfo("Status ok!");
                return "OK";
            });
        }
    }
}
