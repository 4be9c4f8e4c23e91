/*
 * Base type for HTTP request bodies; HttpServer compares Token against its AuthKey.
 */
using Assets.Scripts.PlayFab;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.NetworkComms
{
    public class HttpRequest
    {
        public string Token;

    }
}
