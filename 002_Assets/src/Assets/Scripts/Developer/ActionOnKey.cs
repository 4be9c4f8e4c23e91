/*
 * Invokes one UnityEvent when a configured key goes down and another when it comes up, checking
 * both every frame.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Developer
{
    public class ActionOnKey : DJBehaviour
    {
        [SerializeField]
        private KeyCode key;

        [SerializeField]
        private UnityEvent onPress, onRelease;

        void Update()
        {
            if (Input.GetKeyDown(key))
                onPress.Invoke();

            if (Input.GetKeyUp(key))
                onRelease.Invoke();
        }
    }
}
