/*
 * In debug builds, shows a running count of log messages whose type is in filterOnType. In other
 * builds the object deactivates itself and never subscribes.
 */
using Assets.Scripts.UI;
using RalneVia;
using TMPro;
using UnityEngine;
namespace Assets.Scripts.UI {
    public class VisualErrorIndicator : DJBehaviour {
        [SerializeField]
        private TextMeshProUGUI text;

        [SerializeField]
        private LogType[] filterOnType;

        private int counter;

        void Start() {
            if (!Debug.isDebugBuild) {
                gameObject.SetActive(false);
                return;
            }

            // Unsubscribed in OnDestroy, so the static event keeps no reference to a destroyed
            // indicator.
            Application.logMessageReceived += MessageReceived;
        }

        void OnDestroy() {
            Application.logMessageReceived -= MessageReceived;
        }

        void MessageReceived(string condition, string stackTrace, LogType type) {
            // The break counts each message once, even if its type appears twice in the filter;
            // the text is enabled on the first match.
            foreach (LogType logType in filterOnType) {
                if (type == logType) {
                    text.enabled = true;
                    text.text = (++counter).ToString();
                    break;
                }
            }
        }
    }
}
