/*
 * Builds JSON POST requests with UnityWebRequest and runs them as coroutines on a caller-supplied
 * MonoBehaviour. Create serializes the value with PlayFab's JsonWrapper into a UTF-8 body. The
 * private iterator sends the request with a 10-second timeout and passes the finished request to a
 * callback. Every public Send overload funnels into that iterator. The typed overloads parse the
 * response with JsonUtility and route network errors or parse exceptions to onError. Header is a
 * plain key/value pair for extra request headers.
 */
using System.Collections;
using RalneVia.DJLogging;

namespace Assets.Scripts.Utilities {
    using global::PlayFab.Json;
    using System;
    using UnityEngine;
    using UnityEngine.Networking;

    public class JsonWebRequest {
        public static UnityWebRequest Create(string uri, object value, Header[] headers = null) {
            var jsonStr = JsonWrapper.SerializeObject(value);

            var request = new UnityWebRequest(uri, UnityWebRequest.kHttpVerbPOST);
            if (headers != null) {
                foreach (var head in headers) {
                    request.SetRequestHeader(head.Key, head.Value);
                }
            }
            var bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonStr);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            // Set after the custom headers, so a Content-Type passed in headers is overridden by
            // application/json.
            request.SetRequestHeader("Content-Type", "application/json");
            
            return request;
        }

        public static void Send(MonoBehaviour behaviour, string url, object value, Action<UnityWebRequest> onDone) {
            Send(behaviour, url, value, null, onDone);
        }

        public static void Send(MonoBehaviour behaviour, string url, object value, Header[] headers, Action<UnityWebRequest> onDone) {
            // The coroutine runs on behaviour, so destroying it or deactivating its GameObject
            // ends the wait before onDone runs.
            behaviour.StartCoroutine(Send(url, value, headers, onDone));
        }

        public static void Send<T>(MonoBehaviour behaviour, string url, object value, Action<T> onDone, Action<UnityWebRequest> onError) where T : class {
            Send(behaviour, url, value, null, onDone, onError);
        }

        public static void Send<T>(MonoBehaviour behaviour, string url, object value, Header[] headers, Action<T> onDone, Action<UnityWebRequest> onError) where T : class {
            // Wraps onDone so a typed callback that only wants the value can ignore the request.
            Send<T>(behaviour, url, value, headers, (val, req) => onDone(val), onError);
        }

        public static void Send<T>(MonoBehaviour behaviour, string url, object value, Header[] headers, Action<T, UnityWebRequest> onDone, Action<UnityWebRequest> onError) where T : class {
            behaviour.StartCoroutine(Send(url, value, headers, req => {
                // Only network errors short-circuit here; a response with an HTTP error status
                // still goes on to the JSON parse below.
                if (req.isNetworkError) {
                    onError(req);
                    return;
                }

                DJLog.LogInfo(req.downloadHandler.text);
                T val;
                try {
                    // An exception from FromJson sends the request to onError instead of onDone.
                    val = JsonUtility.FromJson<T>(req.downloadHandler.text);
                    DJLog.Assert(val != null);
                } catch (Exception) {
                    DJLog.LogError("Unable to convert downloaded to % : %", typeof(T), req.downloadHandler.text);
                    onError(req);
                    return;
                }

                onDone(val, req);
            }));
        }

        private static IEnumerator Send(string url, object value, Header[] headers, Action<UnityWebRequest> onDone) {
            var request = Create(url, value, headers);
            request.timeout = 10;
            
            // Suspends the coroutine until the request finishes or times out.
            yield return request.Send();
            // onDone may be null, in which case the request is still sent and its result dropped.
            if (onDone != null) {
                onDone(request);
            }
        }
    }

    public class Header {
        public string Key;
        public string Value;

        public Header(){ }
        public Header(string key, string value) {
            Key = key;
            Value = value;
        }
    }
}
