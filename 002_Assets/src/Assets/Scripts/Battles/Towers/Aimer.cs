/*
 * Holds a tower's aim direction and shot power, turns its visual toward that direction, and raises
 * press, arc, cancel and aim events for listeners such as ArcDrawer. On the server, UpdateAim
 * constrains the power and sends it to clients through RpcUpdateAim. The owning client ignores
 * these echoes unless they are marked hard; the server sends hard updates when a player
 * reconnects. Bootstrap supplies the visual and creates the aimer child. Start waits for the
 * velocity stat and then sets the initial aim from the team. Update then rotates the visual every
 * frame, smoothing the motion when doLerp is set.
 */
using System;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.Utils;
using Spine;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
  public partial class Aimer : RalneVia.DJNetworkBehaviour, IBootstrappable
  {
    public event Action<bool> OnShowArc;
    public event Action OnDidCancel;
    public event Action OnUpdateAim;
    public event Action<bool> OnPressed;
    public event Action OnCancel;

    public bool Pressed { get; private set; }
    public Gradient SelectedColor { get { return this.selectedColor; } }
    public Gradient UnselectedColor { get { return this.unselectedColor; } }
    /// <summary>
    /// Returns 0 until the velocity stat has been delivered in Start, so it must not be used as a
    /// divisor before then.
    /// </summary>
    public float Velocity { get { return this.velocity == null ? 0 : this.velocity.Value; } }
    [NonSerialized]
    public float Power;
    public Vector2 Direction { get; private set; }
    /// <summary>
    /// Fraction of full power; for example Power 6 with velocity 8 gives 0.75. It reads 1 before
    /// the stat has loaded.
    /// </summary>
    public float Power01 { get { return this.velocity == null ? 1 : this.Power / this.velocity.Value; } }
    /// <summary>
    /// Launch point: pushed out from the tower centre along Direction by startOffset. ArcDrawer
    /// places its simulated missile here.
    /// </summary>
    public Vector2 Position { get { return (Vector2)this.transform.position + this.Direction * this.startOffset; } }
    public const float EnemyAimLerpSpeed = 20f;
    public const bool EnableAutofire = false;

    [SerializeField]
    private float minimumPower01;

    [SerializeField]
    private bool alwaysMaxPower;

    [SerializeField]
    private float startOffset;

    [SerializeField]
    private BootstrapId visualId;

    [SerializeField]
    private BootstrapId aimerId;

    [SerializeField]
    private GameObject aimerPrefab;

    [SerializeField]
    private Gradient selectedColor;

    [SerializeField]
    private Gradient unselectedColor;

    [SerializeField]
    private Assets.Scripts.Battles.Stats.Stat velocityStat;

    [ComponentRef]
    private StatLoader statLoader;

    [ComponentRef]
    private AbilityManager ability;

    [ComponentRef]
    private Assets.Scripts.Battles.Entities.Healths.Health health;

    [ComponentRef]
    private BuildTimer buildTimer;

    [ComponentRef]
    private TeamProxy team;

    [ComponentRef]
    private Assets.Scripts.Spine.SpineController spineController;

    private StatValue velocity;
    /// <summary>
    /// Captured once in Bootstrap, so Press can scale relative to the unpressed size instead of
    /// compounding the scale.
    /// </summary>
    private Vector3 normalScale;
    private Skeleton skeleton;
    /// <summary>
    /// True for towers this client does not own, and always true on a non-client, so remote aim
    /// changes glide instead of snapping.
    /// </summary>
    private bool doLerp;
    /// <summary>
    /// While set by HardShowArc, Press leaves the arc alone, so releasing the press does not hide a
    /// forced arc.
    /// </summary>
    private bool showingArc;
    private GameObject visual;
    private GameObject aimer;

    public Vector2 GetStartingPosition(Vector2 direction)
    {
      return (Vector2)this.transform.position + direction * this.startOffset;
    }

    public bool Locked { get { return this.ability.Locked; } }
    /// <summary>
    /// Records the pressed state on every peer. Scaling and events happen only on clients, which
    /// also need the visual from Bootstrap to be assigned.
    /// </summary>
    public void Press(bool pressed)
    {
      this.Pressed = pressed;
      if (!NetworkClient.active)
      {
        return;
      }

      float scale = pressed ? 1.2f : 1f;
      this.visual.transform.localScale = this.normalScale * scale;
      this.OnPressed.Fire(pressed);

      if (this.showingArc)
        return;

      this.OnShowArc.Fire(pressed);
    }
    public void HardShowArc()
    {
      this.showingArc = true;
      this.OnShowArc.Fire(true);
    }
    public void HardHideArc()
    {
      this.showingArc = false;
      this.OnShowArc.Fire(false);
    }
    private void Update()
    {
      if (this.doLerp)
      {
        // The factor is 20 × deltaTime, about 0.33 of the remaining gap per frame at 60 fps.
        // Assigning transform.right uses only the direction, so the shortened lerp result is
        // acceptable.
        this.visual.transform.right = Vector2.Lerp(this.visual.transform.right, this.Direction, EnemyAimLerpSpeed * Time.deltaTime);
      }
      else
      {
        this.visual.transform.right = this.Direction;
      }
      if (this.skeleton != null)
      {
        AimSkeleton(this.skeleton, this.visual.transform);
      }
    }

    /// <summary>
    /// Flips the skeleton vertically whenever the transform's right axis points left (x &lt; 0), so
    /// the rotated art is not drawn upside down.
    /// </summary>
    public static void AimSkeleton(Skeleton skeleton, Transform tf)
    {
      var flip = skeleton.FlipY = tf.right.x < 0;
    }

    /// <summary>
    /// TeamOne aims up and to the right at 45°, about (0.707, 0.707); every other team aims up and
    /// to the left.
    /// </summary>
    public static Vector2 GetDirectionFromTeam(TeamID id)
    {
      if (id == TeamID.TeamOne)
      {
        return new Vector2(1, 1).normalized;
      }
      else
      {
        return new Vector2(-1, 1).normalized;
      }
    }

    public void DoCancel()
    {
      this.OnDidCancel.Fire();
    }

    /// <summary>
    /// The direction must be unit length. The server constrains the power and broadcasts it when
    /// syncToClient is set. Elsewhere the power is constrained only once velocity is known.
    /// Animation changes happen only when the ability is off cooldown and building has finished.
    /// </summary>
    public void UpdateAim(Vector2 direction, float power, bool fireEvent = true, bool canceling = false, bool syncToClient = true)
    {
      this.Assert(Math.Abs(direction.sqrMagnitude - 1) < 0.001f, "UpdateAim() direction was not a unit length vector. Vector %, length: %", direction, power);
      if (NetworkServer.active && syncToClient)
      {
        power = this.ConstrainPower(power);
        // Sent with hard = false, so the owning client's RpcUpdateAim discards it and keeps its
        // own local aim.
        this.RpcUpdateAim(direction, power, false, fireEvent, canceling);
      }
      else 
      {
        // Before the stat has loaded, Velocity is 0, so constraining at that point would divide by
        // zero. The raw power is kept instead.
        if (this.velocity != null)
        {
          power = this.ConstrainPower(power);
        }
      }
      this.Power = power;

      this.Direction = direction;

      if (!this.ability.IsOnCooldown && this.buildTimer.FinishedBuilding)
      {
        if (canceling)
        {
          this.OnCancel.Fire();
          this.spineController.SetIdleAnimation();
        }
        else if (fireEvent && !this.spineController.IsInChargeState())
        {
          // Checking the charge state first avoids restarting the charge animation on every aim
          // update while the player is dragging.
          this.spineController.SetChargeAnimation();
        }
      }

      if (fireEvent)
      {
        this.OnUpdateAim.Fire();
      }
    }

    /// <summary>
    /// Turns the requested power into a 0–1 fraction of Velocity, rescales it into
    /// minimumPower01..1 with Map, and converts it back. For example, with Velocity 10 a request of
    /// 5 enters Map as 0.5.
    /// </summary>
    private float ConstrainPower(float power)
    {
      if (this.alwaysMaxPower)
        return this.Velocity;

      float power01 = power / this.Velocity;
      power01 = power01.Map(0, 1, this.minimumPower01, 1);
      power = power01 * this.Velocity;
      // Caps the result at Velocity when the remapped fraction exceeds 1, for example when the
      // requested power was above Velocity.
      return Mathf.Min(power, this.Velocity);
    }

    [ClientRpc]
    private void RpcUpdateAim(Vector2 direction, float power, bool hard, bool fireEvent, bool canceling)
    {
      // The owner already set this aim locally, so ordinary echoes are dropped; only hard resyncs
      // get through.
      if (this.team.Origin.Mine && !hard)
      {
        return;
      }
      this.UpdateAim(direction, power, fireEvent, canceling, true);
    }

    /// <summary>
    /// Angles are measured clockwise from +Y because Atan2 takes (x, y) here, so a positive offset
    /// turns clockwise. For example, (0,1) with an offset of 90 gives (sin 90°, cos 90°) = (1,0).
    /// </summary>
    public static Vector2 GetOffsetDirection(Vector2 direction, float angleOffset)
    {
      float curAngle = Mathf.Atan2(direction.x, direction.y);
      float targetAngle = curAngle + angleOffset * Mathf.Deg2Rad;
      Vector2 newDirection = new Vector2(
        Mathf.Sin(targetAngle),
        Mathf.Cos(targetAngle)
      );
      return newDirection;
    }

    public void Bootstrap(Bootstrapper boot)
    {
      boot.Depend(this.visualId, (obj) => {
        this.visual = obj;
        var skobj = this.visual.GetComponent<Scripts.Battles.Entities.ChildrenObjects.SkeletonObject>();
        if (skobj != null)
        {
          this.skeleton = this.visual.GetComponent<Scripts.Battles.Entities.ChildrenObjects.SkeletonObject>().SkeletonChildObject.skeleton;
        }

        // Parented under the visual so the aimer turns with it in Update. The aimer is registered
        // under aimerId next so that ArcDrawer's Depend on that id can resolve.
        this.aimer = GameObject.Instantiate(this.aimerPrefab, this.visual.transform, false);
        boot.Register(this.aimerId, this.aimer);
        this.normalScale = this.visual.transform.localScale;
      });
    }

    private void Start()
    {
      if (NetworkClient.active)
      {
        // Ownership decides the smoothing: the local player's tower snaps to its aim, and other
        // players' towers lerp.
        this.GetComponent<TeamProxy>().Origin.OnOwnershipSet += (o) => {
          this.doLerp = o != Ownership.Mine;
        };
        this.Singletons.Get<GameLifeCycle>().OnMatchEnd.Event += (_) => {
          // Forces the arc hidden when the match ends, whatever the press or hard-show state.
          this.OnShowArc.Fire(false);
        };
        this.health.OnDeath.Add(() =>
        {
          this.Press(false);
        });
      }
      else
      {
        this.doLerp = true;
      }

      // Subscribed on every peer; OnDestroy removes the handler again.
      this.Singletons.Get<PlayerSpawner>().OnPlayerReconnected += PlayerReconnected;

      // Once velocity is known, the tower aims at full power in its team's default direction.
      // fireEvent is false, so no charge animation or OnUpdateAim is triggered, while the server
      // still broadcasts the aim.
      this.statLoader.Depend(this.velocityStat, v =>
      {
        this.velocity = v;
        this.Assert(this.team.Origin.TeamIdentifier != TeamID.None);
        Vector2 direction = GetDirectionFromTeam(this.team.Origin.TeamIdentifier);
        this.UpdateAim(direction, this.Velocity, false, false, true);

        if (NetworkClient.active)
        {
          this.Press(false);
        }
      });
    }

    private void PlayerReconnected(GameObject player)
    {
      // hard = true makes even the owning client accept the server's direction and power,
      // restoring its aim after reconnecting; fireEvent and canceling are false.
      this.RpcUpdateAim(this.Direction, this.Power, true, false, false);
    }

    private void OnDestroy()
    {
      // Skipped while the app is closing. TryGet and the null check cover the case where the
      // spawner no longer exists.
      if (!App.Closing)
      {
        var playerSpawner = this.Singletons.TryGet<PlayerSpawner>();
        if (playerSpawner)
        {
          playerSpawner.OnPlayerReconnected -= PlayerReconnected;
        }
      }
    }

    private void OnDrawGizmosSelected()
    {
      Vector2 start = this.transform.position;
      Vector2 end = (Vector2)this.transform.position + this.Direction;
      Vector2 dir = start.GetDirectionTo(end);
      // Draws a 4-unit editor line from the tower along the current aim direction.
      Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3)dir * 4);
    }

  }
}
