/*
 * Clones a template prefab under a container, returns a component of type T from each clone, and
 * can destroy those clones later. The container falls back to this object's own transform on the
 * first Instantiate call, and the template is kept inactive between calls.
 */
using System.Collections.Generic;
using RalneVia.DJLogging;
using UnityEngine;

public partial class PrefabInstantiator : MonoBehaviour
{
    [SerializeField] private Transform container;
    [SerializeField] private GameObject prefab;

    public T Instantiate<T>()
    {
        if (prefab != null)
        {
            // The template is switched on only while it is copied, so clones start active while
            // the prefab itself stays hidden.
            prefab.SetActive(true);

            if (container == null)
            {
                container = transform;
            }
            T component = Instantiate(prefab, container, false).GetComponent<T>();
            DJLog.Assert(component != null, "Prefab % does not contain a component of type %.", prefab.name, typeof(T));
            prefab.SetActive(false);
            return component;
        }
        
        return default(T);
    }
    
    public List<T> Instantiate<T>(int count)
    {
        var list = new List<T>();
        for (int i = 0; i < count; i++)
        {   
            list.Add(Instantiate<T>());
        }

        return list;
    }

    public void DestroyInstances()
    {
        if (container != null)
        {
            // Unity defers Destroy to the end of the frame, so childCount stays the same while
            // this loop runs; the template is skipped because it can sit inside the container.
            for (int i = 0; i < container.childCount; i++)
            {
                var child = container.GetChild(i);
                if (child.gameObject != prefab)
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }
}
