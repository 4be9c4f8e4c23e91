/*
 * Empty marker component added to turrets spawned by a hologram.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Hologram
{
    public class SpawnedFromHologram : DJBehaviour
    {

    }
}
