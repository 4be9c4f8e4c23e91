using RalneVia;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.NetworkComms.RequestProcessors
{
    public class AddAiProcessor : DJBehaviour
    {
        [ComponentRef] private HttpServer server;

        void Start()
        {
            server.RegisterProcessor<HttpRequest>("add-ai", true, Process);
        }

        object Process(object o)
        {
            return null;
        }
    }
}
