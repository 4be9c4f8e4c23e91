/*
 * Gives one place to reach an entity's optional gameplay components and registers the entity with
 * the EntityManager for its lifetime. It registers in Start and unregisters in OnDestroy, except
 * while the app is closing.
 */
using System;
using Assets.Scripts.Battles.AI.Turrets;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities
{
public class EntityComponents:DJBehaviour
{
  /// <summary>
  /// Each optional reference can stay null on entities that lack that component, so callers must
  /// check before use.
  /// </summary>
  [NonSerialized][OptionalRef] public Health Health;
  [NonSerialized][OptionalRef] public Teams.Team Team;
  [NonSerialized][OptionalRef] public BuildTimer BuildTimer;
  [NonSerialized][OptionalRef] public SimpleAiShooting AiShooting;
  [NonSerialized][OptionalRef] public StatLoader StatLoader;

  [SingletonRef] EntityManager manager;
  
  // Use this for initialization
  void Start()
  {
    manager.Register(this);
  }

  void OnDestroy()
  {
    // During shutdown the manager may already be gone, so unregistering is skipped.
    if(!App.Closing)
    {
      manager.Unregister(this);
    }
  }
}
}
