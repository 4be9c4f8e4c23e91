/*
 * Serializable event type that hands its listeners a SettingChoice.
 */
using System;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.Settings
{
    [Serializable]
    public class SettingChangeEvent : SerializableEvent<SettingChoice>
    {

    }
}
