/*
 * Wires the metagame library's host hooks and logging by calling MetagameBindings.Bind when this
 * object awakes.
 */
using RalneVia;
using UnityEngine;
using HeliumMetagame.Util;
using UnityEngine.SceneManagement;
using Logger = HeliumMetagame.Util.Logger;

namespace Assets.Scripts.Metagame
{
    public class MetagameBinder : DJBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            
            MetagameBindings.Bind();
        }
    }
}
