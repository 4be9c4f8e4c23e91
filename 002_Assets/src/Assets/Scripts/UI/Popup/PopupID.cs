/*
 * Empty asset type whose instances serve as popup identity keys.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.UI.Popup {
    [CreateAssetMenu(fileName = "PupupID", menuName = "Data/UI/PopupID")]
    public class PopupID : DJScriptableObject {
    }
}
