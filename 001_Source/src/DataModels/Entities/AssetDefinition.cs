/*
 * Holds an asset's Crc, Version and Link values as read-only fields.
 */
using System;

namespace HeliumMetagame.DataModels.Entities
{
    public class AssetDefinition
    {
        public readonly int Crc;
        public readonly int Version;
        public readonly string Link;
    }
}
