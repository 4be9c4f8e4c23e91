/*
 * On non-server instances, registers the object as the LocalUser singleton, but only once
 * PlayerReference reports a player. It is removed whenever destroyed. On the server, base Awake is
 * skipped entirely.
 */
using System.Collections.Generic;
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities.ComponentFiltering;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players {
  public class LocalUser : DJBehaviour, Singleton {

    protected override void Awake() {
      if (NetworkServer.active) return;
      base.Awake();
      GetComponent<PlayerReference>().OnSetPlayer.Event += p => Singletons.Register<LocalUser>(this);
    }

    public void OnClear() { }

    private void OnDestroy() {
      Singletons.Remove<LocalUser>();
    }
  }
}
