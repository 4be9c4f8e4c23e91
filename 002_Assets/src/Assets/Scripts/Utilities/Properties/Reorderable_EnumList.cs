/*
 * Serializable list wrappers. SimpleReorderableList<T> exposes a public inner List through an
 * indexer, Count and enumeration. The concrete subclasses fix T to Stat, EntityId,
 * DisplayStatEntry and TweenCue, giving non-generic types Unity can serialize as fields. The
 * non-generic base class gives them all one common type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Utilities.Properties {
    [Serializable]
    public abstract class SimpleReorderableList { }

    [Serializable]
    public abstract class SimpleReorderableList<T> : SimpleReorderableList, IEnumerable<T> {
        /// <summary>
        /// Nothing here creates List, and every member dereferences it, so it must be assigned, for
        /// example by deserialization, before use.
        /// </summary>
        public List<T> List;

        public T this[int index] {
            get { return List[index]; }
            set { List[index] = value; }
        }

        public IEnumerator<T> GetEnumerator() {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return List.GetEnumerator();
        }

        public int Count {
            get { return List.Count; }
        }
    }

    [Serializable]
    public class Reorderable_Stat : SimpleReorderableList<Stat> {
    }

    [Serializable]
    public class Reorderable_EntityId : SimpleReorderableList<EntityId> {
    }

    [Serializable]
    public class Reorderable_DisplayStatEntry : SimpleReorderableList<DisplayStatEntry> {
    }

    [Serializable]
    public class Reorderable_TweenCue : SimpleReorderableList<TweenCue> {
        public Reorderable_TweenCue() {
        }
    }
}
