/*
 * Asset mapping PlayFab error codes to localized messages, searched in order by GetErrorMessage.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using PlayFab;
using UnityEngine;

namespace Assets.Scripts.PlayFab {
    [Serializable]
    public class ErrorMessage {
        public PlayFabErrorCode ErrorCode;
        public ContentId ContendId;
    }

    [CreateAssetMenu(fileName = "ErrorCodeMessages", menuName = "Data/PlayFab/ErrorMessages")]
    public class ErrorCodeMessages : DJScriptableObject {
        [SerializeField] private ErrorMessage[] errorMessages;

        public ContentId GetErrorMessage(PlayFabErrorCode errorCode) {
            ContentId content = ContentId.Empty;
            // Linear search where the first matching entry wins, so a duplicated code uses its
            // earlier message.
            foreach (var errorMessage in errorMessages) {
                if (errorMessage.ErrorCode == errorCode) {
                    content = errorMessage.ContendId;
                    break;
                }
            }

            // An unmapped code returns ContentId.Empty and logs a reminder to add it; callers get
            // the empty id rather than an error.
            if (content == ContentId.Empty) {
                Debug.Log("System did not have corresponding error message so will return empty.");
                Debug.Log("Consider adding the error message.");
            }

            return content;
        }
    }
}
