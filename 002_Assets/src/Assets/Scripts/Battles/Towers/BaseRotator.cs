/*
 * On clients, keeps the tower's base part, found through the bootstrap id baseId, pointed away
 * from the point reported by GroundChecker.OnRotationUpdate. The handler is added and removed in
 * step with enabling, so a disabled component stops rotating the base.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
  public class BaseRotator : RalneVia.DJBehaviour
  {
    [SerializeField]
    private BootstrapId baseId;

    [ComponentRef]
    private Bootstrapper boot;

    [ComponentRef]
    private GroundChecker ground;

    private Transform baseTf;

    private void OnRotation(Vector2 point)
    {
      // The up axis points from the reported point to the tower; for example, a tower at (0,1) and
      // a point at (0,0) give up = (0,1).
      this.baseTf.transform.up = ((Vector2)this.transform.position - point);
    }

    protected override void Awake()
    {
      base.Awake();
      if (!NetworkClient.active)
      {
        return;
      }

      this.boot.Depend(this.baseId, (obj) => {
        this.baseTf = obj.transform;
      });
    }

    private void OnEnable()
    {
      if (!NetworkClient.active)
        return;
      this.ground.OnRotationUpdate += this.OnRotation;
    }
    private void OnDisable()
    {
      if (!NetworkClient.active)
        return;
      this.ground.OnRotationUpdate -= this.OnRotation;
    }
  }
}
