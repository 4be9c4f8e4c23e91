/*
 * Serves the game server's small HTTP API on the main Unity thread. A background HttpServerThread
 * accepts requests and queues them, and Update drains that queue each frame. Each request is
 * routed by its last URL segment to a processor registered through RegisterProcessor. Its body is
 * read and deserialized to that processor's input type, optionally checked against AuthKey, and
 * the processor's result is written back as JSON. Every path sets the package's Processed flag,
 * which releases the listener thread waiting on that request. The listener lives in a static
 * field, so it outlives this component and is disposed only when the app closes.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Assets.Plugins;
using PlayFab.Json;
using UnityEngine.Networking;
using Assets.Scripts.PlayFab;
using System.Linq;
using System.IO;

namespace Assets.Scripts.NetworkComms
{
    public class HttpServer : DJBehaviour, Singleton
    {
        /// <summary>
        /// Offset from the PlayFab game port to the HTTP port, which clients also add to reach it.
        /// For example, game port 7000 gives HTTP port 9000.
        /// </summary>
        public const int ServerHttpPortDelta = 2000;
        public string AuthKey { get; private set; }

        private DateTime nextAttempt;

        /// <summary>
        /// Keyed by endpoint name, which is the last path segment of the request URL.
        /// </summary>
        private Dictionary<string, RequestProcessor> processors;
        private class RequestProcessor
        {
            public Func<object, object> Process;
            public bool Authenticate;
            public Type InputType;
        }
        /// <summary>
        /// Static, so one listener thread survives this component being destroyed and recreated; a
        /// new instance reuses it if the port matches.
        /// </summary>
        private static HttpServerThread server;


        protected override void Awake()
        {
            base.Awake();
            int port = PlayFabServerSettings.Instance.Port + ServerHttpPortDelta;
            AuthKey = CommandLineArgs.Get("mms_auth", true);
            processors = new Dictionary<string, RequestProcessor>();

            if (server == null)
            {
                server = new HttpServerThread(port);
            }
            else if (server.Port != port)
            {
                // A different port is refused, and this instance then never registers itself as
                // the singleton.
                LogError("Only one HTTP server can exist at a time! There is alread one on port %, but you are trying to start one on port %!", server.Port, port);
                return;
            }

            LogInfo("Started HTTP server on port " + port);

            Singletons.Register(this);
        }

        /// <summary>
        /// Registering the same endpoint again replaces the earlier processor. The wrapper casts
        /// the deserialized object back to T, and InputType tells Process which type to deserialize
        /// the body into.
        /// </summary>
        public void RegisterProcessor<T>(string endpoint, bool authenticate, Func<T, object> process) where T : HttpRequest
        {
            processors[endpoint] = new RequestProcessor
            {
                Process = o => process((T)o),
                Authenticate = authenticate,
                InputType = typeof(T)
            };
        }

        void Update()
        {
            foreach (HttpServerThread.RequestPackage package in server.Dequeue())
            {
                Process(package);
            }
        }

        void OnDestroy()
        {
            Singletons.Remove<HttpServer>();

            // Otherwise the thread keeps listening, so a recreated HttpServer can pick it up.
            if (Assets.Scripts.Battles.App.Closing)
            {
                server.Dispose();
            }
        }

        void Process(HttpServerThread.RequestPackage package)
        {
            HttpListenerContext context = package.Context;

            HttpListenerRequest request = context.Request;

            LogInfo("Processing url: " + request.Url.OriginalString);

            // Uri.Segments keeps trailing slashes, so /api/status gives "status" but /api/status/
            // gives "status/" and matches no processor.
            string endpoint = request.Url.Segments[request.Url.Segments.Length - 1];

            if (!processors.TryGetValue(endpoint, out RequestProcessor processor))
            {
                LogError("Unknown endpoint: " + endpoint);
                context.Response.StatusCode = 404;
                package.Processed = true;
                return;
            }

            string data;
            HttpRequest input;
            try
            {
                Stream body = request.InputStream;
                System.Text.Encoding encoding = request.ContentEncoding;
                StreamReader reader = new StreamReader(body, encoding);

                data = reader.ReadToEnd();
                // Read and deserialization failures both answer 400.
                input = (HttpRequest)PlayFabSimpleJson.DeserializeObject(data, processor.InputType);
            }
            catch (Exception e)
            {
                LogWarning("Unable to read request body from " + context.Request.RemoteEndPoint);
                LogError(e);
                context.Response.StatusCode = 400;
                package.Processed = true;
                return;
            }

            LogInfo("Data length: " + data.Length);

            // Authentication happens after parsing because the token is carried inside the JSON
            // body.
            if (processor.Authenticate)
            {
                if (Authenticate(input))
                {
                    ExecuteRequest(package, input, processor);
                }
                else
                {
                    LogWarning("Unauthenticated request from " + context.Request.RemoteEndPoint);
                    context.Response.StatusCode = 401;
                    context.Response.OutputStream.Flush();
                    context.Response.OutputStream.Close();

                    package.Processed = true;
                }
            }
            else
            {
                ExecuteRequest(package, input, processor);
            }
        }


        /// <summary>
        /// A throwing processor or serializer gives a 500. The finally block always marks the
        /// package processed, which is what lets the listener thread flush and close the response.
        /// </summary>
        void ExecuteRequest(HttpServerThread.RequestPackage package, HttpRequest input, RequestProcessor processor)
        {
            try
            {
                object result = processor.Process(input);

                string text = JsonWrapper.SerializeObject(result);

                HttpListenerResponse response = package.Context.Response;
                response.StatusCode = 200;
                response.StatusDescription = "OK";

                // An empty serialization result leaves a 200 response with no body.
                if (!string.IsNullOrEmpty(text))
                {
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(text);
                    response.ContentLength64 = buffer.Length;
                    response.ContentType = "application/json";

                    var output = response.OutputStream;
                    output.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception e)
            {
                LogError("Unable to process request: " + package.Context.Request.RawUrl);
                LogError(e);
                package.Context.Response.StatusCode = 500;
            }
            finally
            {
                package.Processed = true;
            }
        }

        bool Authenticate(HttpRequest request)
        {
            // A missing body or token is rejected, even when AuthKey itself is null.
            if (request == null || request.Token == null) return false;
            return request.Token == AuthKey;
        }


    }
}
