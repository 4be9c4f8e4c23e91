/*
 * Base for window parts that follow the entry held by the required sibling
 * EntitySelectionEntryObject. Start registers Setup, which runs at once if an entry is already set
 * and again on each change.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents {
    [RequireComponent(typeof(EntitySelectionEntryObject))]
    public class EntitySelectionDependant : DJBehaviour {
        [ComponentRef] EntitySelectionEntryObject entitySelectionEntryObject;

        void Start() {
            entitySelectionEntryObject.AddListener(Setup);
        }

        protected virtual void Setup(EntitySelectionEntry entry) { }
    }
}
