using Assets.External.Spine;
using RalneVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    public class CancelButton : DJBehaviour
    {
        public GameObject Entity { get; set; }
    }
}
