/*
 * On non-server instances, registers the object as the LocalPlayer singleton. On the server, base
 * Awake is skipped. The singleton is removed on destroy unless the app is closing.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.Scripts.Utilities.ComponentFiltering;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players {
  [PlayerTag]
  public class LocalPlayer : DJBehaviour, Singleton {

    protected override void Awake() {
      if (NetworkServer.active) return;
      base.Awake();
      Singletons.Register<LocalPlayer>(this);
    }

    public void OnClear() { }

    private void OnDestroy() {
      if(!App.Closing)
        Singletons.Remove<LocalPlayer>();
    }
  }
}
