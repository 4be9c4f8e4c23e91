using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// One VersionEntry per item in the JSON entries array. Field names must match the JSON keys
    /// exactly, or parsing leaves them unset.
    /// </summary>
    public class VersionMatrixContainer
    {
        [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
        public List<VersionEntry> entries;
    }

    // Fields are public for JSON parsing. We could 
    // potentially make these readonly but would need
    // to create a constructor in that case.
    // In the meantime it is acceptable to ignore these suppressions.
    [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    [SuppressMessage("ReSharper", "ConvertToAutoProperty")]
    [Serializable]
    public class VersionEntry
    {
        public string platform;
        public int client;
        public int server;
        public int gamedata;
        public int assets;
        public int cloudScript;
        public string notes;
        public bool announceAvailable;
    }
}
