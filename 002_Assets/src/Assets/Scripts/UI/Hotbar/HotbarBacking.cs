using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Hotbar
{
    /// <summary>
    /// The backing for the hotbar. Mostly exists for animation purposes.
    /// </summary>
    public class HotbarBacking : DJBehaviour
    {
    }
}
