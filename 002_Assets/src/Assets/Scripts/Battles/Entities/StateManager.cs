/*
 * Turns objects on and off according to named states: SetState finds the serialized entry whose Id
 * matches and applies each of its toggles. How a target is switched depends on its type: a
 * GameObject, a component, or an object looked up by BootstrapId through the Bootstrapper.
 */
using System.Linq;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using SerializeField = UnityEngine.SerializeField;

namespace Assets.Scripts.Battles.Entities
{
    public class StateManager : DJBehaviour
    {

        [SerializeField]
        private StateEntry[] states;

        [ComponentRef]
        private Bootstrapper boot;


        public void SetState(StateId id)
        {
            // FirstOrDefault takes the first match, so if two entries share an Id only the earlier
            // one is applied; an unknown id yields null and nothing changes.
            var state = states.FirstOrDefault(s => s.Id == id);
            if (state == null) return;
            foreach (var s in state.States)
            {
                var gO = s.Obj as GameObject;
                if (gO != null)
                {
                    gO.SetActive(s.Active);
                }
                else
                {
                    // We could make beh an obj field, but for whatever reason we already use this method of activation.
                    var beh = s.Obj as MonoBehaviour;
                    if (beh != null)
                    {
                        beh.enabled = s.Active;
                    }
                    else if (s.Obj is BootstrapId bId)
                    {
                        // A BootstrapId is resolved through boot each time the state is set, so
                        // that object must be registered by then.
                        boot.Get(bId).SetActive(s.Active);
                    }
                    else
                    {
                        // Other target types are only logged, and the loop goes on with the
                        // remaining toggles.
                        LogError(state.Id + "." + s.Obj + " isn't a GameObject, BootstrapId, or component.");
                    }
                }
            }
        }
    }
}
