/*
 * Owns an HttpListener on a background thread and passes each incoming request to the main thread
 * through a locked queue. The listener thread blocks inside AddToQueue until the consumer sets
 * Processed. Requests are therefore handled one at a time, and the response stream is closed only
 * after the consumer has written to it. Dequeue is polled by the consumer, and Dispose ends the
 * loop by stopping the listener.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using Debug = UnityEngine.Debug;
using System.Threading;
using System.Linq;

namespace Assets.Scripts.NetworkComms
{

    public class HttpServerThread
    {
        object queueLock = new object();
        Queue<RequestPackage> queue;
        Thread serverThread;
        HttpListener listener;
        public bool Running { get; set; }
        public int Port { get; private set; }

        public HttpServerThread(int port)
        {
		    Port = port;
            Running = true;

            lock (queueLock)
            {
                queue = new Queue<RequestPackage>();
            }

            serverThread = new Thread(Listen);
            serverThread.Start();
        }

        /// <summary>
        /// Drains the whole queue under the lock and returns a snapshot; the list is empty if
        /// nothing arrived.
        /// </summary>
        public List<RequestPackage> Dequeue()
        {
            List<RequestPackage> requests = new List<RequestPackage>();

            lock (queueLock)
            {
                while (queue.Any())
                {
                    requests.Add(queue.Dequeue());
                }
            }

            return requests;
        }

        void Listen()
        {
            listener = new HttpListener();
            // The wildcard host prefix listens on every interface at Port.
            listener.Prefixes.Add("http://*:" + Port + "/");
            listener.Start();

            while (Running)
            {
                try
                {
                    // GetContext blocks until a request arrives. When Dispose stops the listener,
                    // this call throws, and with Running false the loop exits.
                    HttpListenerContext context = listener.GetContext();
                    AddToQueue(context);
                }
                catch (Exception e)
                {
                    if (e is ThreadAbortException || !Running)
                    {
                        break;
                    }

                    Debug.LogError("Error processing request!");
                    Debug.LogException(e);
                }
            }
        }

        void AddToQueue(HttpListenerContext context)
        {
            RequestPackage package = new RequestPackage
            {
                Context = context
            };

            Debug.Log("Processing authenticated request: " + package.Context.Request.RawUrl);

            lock (queueLock)
            {
                queue.Enqueue(package);
            }

            // Polls every 10 ms. The consumer must set Processed on every path, or this thread
            // waits here and no further requests are accepted.
            while (!package.Processed)
            {
                Thread.Sleep(10);
            }

            package.Context.Response.OutputStream.Flush();
            package.Context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            Debug.Log("Shutting down HTTP server");

            Running = false;
            listener.Stop();
            listener.Close();
        }

        public class RequestPackage
        {
            public HttpListenerContext Context;
            public bool Processed;
        }
    }
}
