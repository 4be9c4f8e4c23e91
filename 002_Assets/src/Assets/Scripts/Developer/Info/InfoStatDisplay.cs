/*
 * Write-only label pair for a named stat; setting Name also renames the GameObject.
 */
namespace Assets.Scripts.Developer.Info {
    using RalneVia;
    using TMPro;
    using UnityEngine;

    public class InfoStatDisplay : DJBehaviour {

        [SerializeField]
        TextMeshProUGUI nameDisplay;

        [SerializeField]
        TextMeshProUGUI valueDisplay;

        public string Name {
            set {
                nameDisplay.text = value;
                gameObject.name = value;
            }
        }

        public float Value {

            set {
                // The cast truncates toward zero, so 3.9 shows "3" and -2.7 shows "-2".
                valueDisplay.text = ((int)value).ToString();
            }

        }

    }
}
