using UnityEngine;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// Base of the game's data assets
    /// </summary>
    public class DJScriptableObject : ScriptableObject
    {

    }
}
