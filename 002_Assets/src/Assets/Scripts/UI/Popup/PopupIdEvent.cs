/*
 * Serializable event type that hands its listeners a PopupID.
 */
using System;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.UI.Popup {
    [Serializable]
    public class PopupIdEvent : SerializableEvent<PopupID> {
    }
}
