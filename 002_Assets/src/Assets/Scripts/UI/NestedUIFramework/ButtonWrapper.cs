/*
 * Defines a button theme asset holding a color and background sprite, and a component that exposes
 * its serialized Button read-only.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.NestedUIFramework {
    [CreateAssetMenu(fileName ="New Button Theme", menuName = "Nested UI/Button Theme")]
    public class ButtonTheme : CustomTheme {
        public Color color;
        public Sprite backgroundSprite = null;
    }

    public class ButtonWrapper : DJBehaviour
    {
        [SerializeField] private Button button = null;

        public Button Button {
            get => button;
        }
    }
}
