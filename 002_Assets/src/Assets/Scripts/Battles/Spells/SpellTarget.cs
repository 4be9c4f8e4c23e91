/*
 * Runtime-only list of the ids of entities whose spells currently affect this object.
 */
using System;
using System.Collections.Generic;
using RalneVia;
using UnityEngine;
using Assets.Scripts.Battles.Entities;

namespace Assets.Scripts.Battles.Spells
{
    public class SpellTarget : DJBehaviour
    {
        //Variables
        [NonSerialized] public List<EntityId> Effects = new List<EntityId>();
    }
}
