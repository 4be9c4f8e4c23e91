/*
 * Asset holding the color, font and font material that CustomText applies to its TextMeshProUGUI.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.NestedUIFramework
{
    [CreateAssetMenu(fileName = "New Text Theme", menuName = "Nested UI/Text Theme")]
    public class TextTheme : CustomTheme
    {
        public Color color;
        public TMP_FontAsset font;
        public Material fontMaterial;
    }
}
