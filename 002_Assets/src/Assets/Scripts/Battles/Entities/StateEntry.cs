/*
 * Data types for named states: a StateId asset acts as a key, and each StateEntry lists objects
 * with an active flag under it.
 */
using UnityEngine;


namespace Assets.Scripts.Battles.Entities {
    [CreateAssetMenu(fileName = "StateId", menuName = "Data/States/StateId")]
    public class StateId : Utilities.DJScriptableObject {
    }

    [System.Serializable]
    public class State {
        public UnityEngine.Object Obj;
        public bool Active;
    }

    [System.Serializable]
    public class StateEntry {
        public StateId Id;
        public State[] States;
    }
}
