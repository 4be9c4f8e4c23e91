/*
 * Asset holding the color and sprite that CustomImage copies onto its Image.
 */
using UnityEngine;

namespace Assets.Scripts.UI.NestedUIFramework
{
    [CreateAssetMenu(fileName = "New Image Theme",
        menuName = "Nested UI/Image Theme")]
    public class ImageTheme : CustomTheme
    {
        public Color color;
        public Sprite sprite;
    }
}
