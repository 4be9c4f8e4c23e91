/*
 * Exposes a serialized TextMeshProUGUI reference read-only through Text.
 */
using RalneVia;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class TextWrapper : DJBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI text;
        public TextMeshProUGUI Text => text;
    }
}
