/*
 * Keeps a static map from reference assets to scene GameObjects, plus lists of callbacks waiting
 * for references not yet registered. Register stores an element after running and dropping that
 * reference's waiting callbacks; Depend calls back at once or queues the callback; Get and Remove
 * look up and drop entries, warning on misses. The maps are static, so entries outlive scenes
 * until removed or cleared.
 */
using System;
using System.Collections.Generic;

using RalneVia.DJLogging;

using UnityEngine;

namespace Assets.Scripts.SceneElements
{
    public class SceneElements
    {
        private static Dictionary<SceneElementReference, GameObject> elements = new Dictionary<SceneElementReference, GameObject>();
        private static Dictionary<SceneElementReference, List<Action<GameObject>>> depends = new Dictionary<SceneElementReference, List<Action<GameObject>>>();

        public static void Clear()
        {
            // Only the element map is emptied; callbacks queued by Depend stay until their
            // reference is registered.
            elements.Clear();
        }

        public static void Register(SceneElementReference reference, GameObject element)
        {
            // This will clear elements that have been destroyed by SceneLoader.
            if (elements.TryGetValue(reference, out var el))
            {
                // A destroyed GameObject compares equal to null in Unity, so a stale entry is
                // dropped and the new element takes its place.
                if (el == null)
                {
                    Remove(reference);
                }
                else
                {
                    DJLog.LogWarning("% has already been registered, and maps to %", reference, elements[reference]);
                }
            }
            // A live entry survives the check above, so the first registration wins and later ones
            // log an error and are ignored.
            if(elements.ContainsKey(reference))
            {
                DJLog.LogError("% has already been added!", reference);
                return;
            }
            if(depends.TryGetValue(reference,out var dependencies))
            {
                foreach(var dependency in dependencies)
                {
                    // Callbacks run before the element is stored, so a callback calling Get for
                    // this same reference still finds nothing.
                    dependency(element);
                }
                depends.Remove(reference);
            }
            elements.Add(reference, element);
        }

        public static GameObject[] Get(SceneElementReference[] references)
        {
            GameObject[] gameObjects = new GameObject[references.Length];
            for(int i = 0; i < references.Length; i++)
            {
                gameObjects[i] = Get(references[i]);
            }
            return gameObjects;
        }

        public static GameObject Get(SceneElementReference reference)
        {
            if(!elements.TryGetValue(reference,out var result))
            {
                DJLog.LogWarning("Unable to get element for reference %", reference);
            }
            // On a miss TryGetValue leaves result null, so callers get null after the warning.
            return result;
        }

        public static void Depend(SceneElementReference reference, Action<GameObject> callback)
        {
            if(elements.TryGetValue(reference,out var element))
            {
                callback(element);
                return;
            }
            if(!depends.TryGetValue(reference,out var builder))
            {
                builder = new List<Action<GameObject>>();
                depends[reference] = builder;
            }
            builder.Add(callback);
        }

        public static void Remove(SceneElementReference reference)
        {
            if (!elements.ContainsKey(reference))
            {
                DJLog.LogWarning("Unable to remove element for reference %. None exist.", reference);
            }
            elements.Remove(reference);
        }

    }
}
