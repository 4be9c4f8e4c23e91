/*
 * Holds the entry a popup window shows and notifies listeners whenever it is assigned. Setting
 * Entity fires OnUpdate with the entry and the serialized EntityUpdated event with its data.
 * AddListener also calls a listener that registers late, at once, if an entry is already present,
 * so listeners get the entry whether they register before or after it is set.
 */
using System;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents {
    public class EntitySelectionEntryObject : DJBehaviour {
        public event Action<EntitySelectionEntry> OnUpdate;
        [SerializeField] private EntityEvent EntityUpdated;

        private EntitySelectionEntry entity;
        public EntitySelectionEntry Entity {
            get { return entity; }
            set {
                entity = value;
                OnUpdate.Fire(entity);
                EntityUpdated.Invoke(entity.Data);
            }
        }

        public void AddListener(Action<EntitySelectionEntry> action) {
            OnUpdate += action;
            if(entity != null) {
                action.Invoke(entity);
            }
        }
    }
}
