/*
 * Asset holding the tutorials as an ordered array, exposed as Tutorials and searched by IndexOf.
 */
using System;
using Assets.Scripts.Utilities.ScriptableValues;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    /// <summary>The tutorials in campaign order.</summary>
    [CreateAssetMenu(fileName = "TutorialCollection", menuName = "Data/TutorialCollection")]
    public class TutorialCollection : ScriptableArray<TutorialId>
    {
        public TutorialId[] Tutorials { get { return Value; } }

        public int IndexOf(TutorialId tutorial)
        {
            // Gives -1 when the tutorial is not listed, and its first index if it is listed twice.
            return Array.IndexOf(Value, tutorial);
        }
    }
}
