/*
 * Draws a dotted preview of the current shot's trajectory, plus a fainter copy of the last fired
 * arc, for the locally owned tower. Once the aimer is registered and stats are loaded, Start
 * builds a hidden, non-colliding copy of the missile whose MissileDrawer points back to this
 * component. Aimer.OnShowArc checks dots out of a pool or returns them. On each client frame while
 * the arc is showing, Update hides all dots, redraws LastActivatedPositions, and re-simulates the
 * aim through SimulateShot. The missile drawer calls _SampleCallback for each sample; it places a
 * dot every DotSpacing samples and records it in PrevPositions, which OnAbility copies when the
 * tower fires.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Abilities;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.Pooling;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
  public partial class ShootEntry
  {
    public ShootAbility Shoot;
    public GameObject Missile;
    public MissileDrawer Drawer;
    /// <summary>
    /// Number of dots checked out of the pool per show; Start sizes it to cover both the faded arc
    /// and the live arc.
    /// </summary>
    public int NumDots;
    /// <summary>
    /// Dots still free to be placed this frame; FlushDots refills it from AllDots.
    /// </summary>
    public Queue<SpriteRenderer> DotQueue;
    public List<SpriteRenderer> AllDots;
    /// <summary>
    /// Dot positions of the arc as it was when the ability last fired; these are drawn faded.
    /// </summary>
    public List<Vector2> LastActivatedPositions;
    /// <summary>
    /// Dot positions of the arc simulated this frame.
    /// </summary>
    public List<Vector2> PrevPositions;

    public ShootEntry(ShootAbility shoot, GameObject missile, MissileDrawer drawer, int numDots)
    {
      this.Shoot = shoot;
      this.Missile = missile;
      this.Drawer = drawer;
      this.NumDots = numDots;
      this.LastActivatedPositions = new List<Vector2>();
      this.PrevPositions = new List<Vector2>();
      this.DotQueue = new Queue<SpriteRenderer>();
      this.AllDots = new List<SpriteRenderer>();
    }
  }

  public partial class ArcDrawer : RalneVia.DJBehaviour
  {
    public StatValue ArcLength { get; private set; }
    public ShootEntry ShootEntry { get; private set; }
    /// <summary>
    /// curDotMoveCooldown grows by 10 per second, so dotOffset advances 10 samples a second and the
    /// dots move one full spacing each second.
    /// </summary>
    private const float DotMoveSpeed = 10f;
    private const int DotSpacing = 10;
    /// <summary>
    /// Number of samples at each end of the arc over which dots fade in and out.
    /// </summary>
    private const int AlphaSamples = 5;

    /// <summary>
    /// Called once per simulated sample. position is the missile's position at that sample, and
    /// jump marks a discontinuity after which interpolation must restart.
    /// </summary>
    private void _SampleCallback(int sample, Vector2 position, bool jump, List<RaycastHit2D> hits)
    {
      // Sets lastPosition to one fixed step before this sample, so the first dot has a point to
      // interpolate from.
      if (sample == 0 || jump)
      {
        // evaluate this value while missiles are still simulating:
        this.lastPosition = position - this.ShootEntry.Missile.GetComponent<Movement>().MoveDirection * FramerateManager.CurrentFixedDt;
      }

      // With dotOffset 3, dots land on samples 3, 13, 23 and so on. Samples before the offset give
      // a negative remainder and get no dot.
      if ((sample - this.dotOffset) % DotSpacing == 0)
      {
        // curDotMoveCooldown (0..1) slides each dot between two samples, so the dots move smoothly
        // instead of jumping whole samples.
        Vector2 called = Vector2.Lerp(this.lastPosition, position, this.curDotMoveCooldown);

        if (this.lastNumSamples == 0)
        {
          // Before any simulation has finished, the full arc length is used as the sample count
          // for fading and sizing.
          this.lastNumSamples = this.ArcLength.IntValue;
        }

        var color = this.dotsColor;
        if (sample < AlphaSamples || (this.lastNumSamples - sample) < AlphaSamples)
        {
          float start = sample + this.curDotMoveCooldown;
          float end = this.lastNumSamples - sample - this.curDotMoveCooldown;
          // Alpha is the distance to the nearer end divided by AlphaSamples. For example, sample 2
          // with cooldown 0.5 gives 2.5 / 5 = 0.5.
          color.a = (Mathf.Min(start, end) / AlphaSamples);
        }

        float timeRatio = (float)(sample + curDotMoveCooldown) / this.lastNumSamples;
        // Size shrinks from 1 at the start to 0.5 at the end; for example, sample 50 of 100 gives
        // 0.75.
        this.DrawDot(called, color, 1 - (timeRatio / 2));
        this.ShootEntry.PrevPositions.Add(called);
      }

      this.lastPosition = position;
    }

    private void DrawDot(Vector2 position, Color color, float size)
    {
      // Dequeue throws on an empty queue, so NumDots must cover every dot placed in one frame,
      // both faded and live.
      SpriteRenderer dotRenderer = this.ShootEntry.DotQueue.Dequeue();
      dotRenderer.transform.localScale = Vector3.one * size;
      dotRenderer.color = color;
      dotRenderer.gameObject.SetActive(true);
      dotRenderer.transform.position = position;
    }

    /// <summary>
    /// Hides every checked-out dot and makes all of them available again, so each frame places its
    /// dots from scratch.
    /// </summary>
    private void FlushDots(ShootEntry entry)
    {
      entry.DotQueue.Clear();
      foreach (SpriteRenderer renderer in entry.AllDots)
      {
        renderer.gameObject.SetActive(false);
        entry.DotQueue.Enqueue(renderer);
      }
    }

    private const float MinDotSize = 0.7f;
    /// <summary>
    /// Ranges 0..DotSpacing-1 and shifts which samples get a dot.
    /// </summary>
    private int dotOffset = 0;
    private float curDotMoveCooldown = 0;
    private Color lastActivatedDotsColor;
    private Color dotsColor;
    /// <summary>
    /// Becomes true once ShootEntry exists; OnShowArc and Update do nothing before that.
    /// </summary>
    private bool ready = false;
    private bool isShowingArc = false;
    /// <summary>
    /// Sample count from the previous simulation, used to fade and size dots in the next one.
    /// </summary>
    private int lastNumSamples = 0;
    private Vector2 lastPosition;
    private SampleCallback sampleCallback;

    /// <summary>
    /// Copies the arc as it looked when the ability fired, so it stays visible in faint dots while
    /// the player aims again.
    /// </summary>
    private void OnAbility()
    {
      ShootEntry.LastActivatedPositions.Clear();
      foreach (Vector2 pos in ShootEntry.PrevPositions)
      {
        ShootEntry.LastActivatedPositions.Add(pos);
      }
    }

    private void OnShowArc(bool show)
    {
      if (!this.ready)
      {
        return;
      }

      // The simulated missile is active only while the arc is shown.
      this.ShootEntry.Missile.SetActive(show);
      this.isShowingArc = show;
      if (show)
      {
        for (int i = 0; i < this.ShootEntry.NumDots; i++)
        {
          SpriteRenderer dotRenderer = this.dotPool.DequeueGameObject().GetComponent<SpriteRenderer>();
          this.ShootEntry.DotQueue.Enqueue(dotRenderer);
          this.ShootEntry.AllDots.Add(dotRenderer);
        }
      }
      else
      {
        // Returns every checked-out dot to the pool and empties both lists, so the next show
        // starts from nothing.
        this.ShootEntry.DotQueue.Clear();
        foreach (SpriteRenderer dotRenderer in this.ShootEntry.AllDots)
        {
          this.dotPool.EnqueueGameObject(dotRenderer.gameObject);
        }
        this.ShootEntry.AllDots.Clear();
      }
    }

    [SerializeField]
    private BootstrapId aimerId, visualId;

    [SerializeField]
    private PoolId dotPoolId;

    [SerializeField]
    private GameObject missilePrefab;

    [SerializeField]
    private Assets.Scripts.Battles.Stats.Stat arcLengthStat;

    [ComponentRef]
    private AbilityManager ability;

    [ComponentRef]
    private Bootstrapper boot;

    [ComponentRef]
    private SpawnAbility spawn;

    [ComponentRef]
    private Assets.Scripts.Battles.BattleData.StatLoader loader;

    [ComponentRef]
    private TeamProxy team;

    [ComponentRef]
    private Enabler enabler;

    [ComponentRef]
    private Assets.Scripts.Battles.Entities.Healths.Health health;

    [ComponentRef]
    private Aimer aimer;

    private ObjectPoolQueue dotPool;

    private void Update()
    {
      // Nothing is drawn on the server. The client-side steps that follow need dotPool, which is
      // set only on clients.
      if (NetworkServer.active)
      {
        return;
      }

      // At 60 fps this adds about 0.17 per frame, so dotOffset steps every six frames or so,
      // wrapping at DotSpacing.
      this.curDotMoveCooldown += Time.deltaTime * DotMoveSpeed;
      while (this.curDotMoveCooldown > 1)
      {
        this.curDotMoveCooldown--;
        this.dotOffset = (this.dotOffset + 1) % DotSpacing;
      }

      if (this.isShowingArc && this.ready && !App.Closing)
      {
        this.FlushDots(this.ShootEntry);
        int count = 0;
        foreach (Vector2 pos in this.ShootEntry.LastActivatedPositions)
        {
          // Faded dots shrink from 1 toward 0.3 along the old arc; for example, count 5 of 10
          // gives 1 − 0.5 × 0.7 = 0.65.
          this.DrawDot(pos, this.lastActivatedDotsColor, 1 - ((float)count) / this.ShootEntry.LastActivatedPositions.Count * MinDotSize);
          count += 1;
        }
        // Cleared so that this frame's _SampleCallback calls refill it with the live arc.
        this.ShootEntry.PrevPositions.Clear();
        SimulationResult result;
        this.SimulateShot(this.ArcLength.IntValue, this.sampleCallback, this.aimer.Direction, this.aimer.Power, out result);
        this.lastNumSamples = result.NumSamples;
      }
    }

    /// <summary>
    /// Runs the hidden copy of the missile from the aimer along the given shot, reporting each sample to the callback.
    /// </summary>
    private void SimulateShot(int steps, SampleCallback callback, Vector2 direction, float power, out SimulationResult result)
    {
      GameObject missile = this.ShootEntry.Missile;
      // The missile starts at the aimer's launch point; the true flag passed to InitObject
      // accompanies this simulated use.
      missile.transform.position = this.aimer.Position;
      this.ShootEntry.Shoot.InitObject(missile, direction, power, true);
      int numSamples = this.ShootEntry.Drawer.Simulate(steps, FramerateManager.CurrentFixedDt, callback);
      result = new SimulationResult(numSamples, missile.transform.position);
    }

    private void Start()
    {
      // Dot colours and the pool are set up only on clients. A client that does not own the tower
      // disables this component and builds no missile; OnDisable then removes the event handlers
      // added in OnEnable.
      if (NetworkClient.active)
      {
        this.dotsColor = new Color(1, 1, 1, 0.9f);
        this.lastActivatedDotsColor = new Color(1, 1, 1, 0.3f);
        this.Singletons.Depend<PoolManager>((p) => {
          this.dotPool = p.GetPool(this.dotPoolId);
        });

        if (!this.team.Origin.Mine)
        {
          this.enabled = false;
          return;
        }
      }

      // Storing the method group once lets Update pass the same delegate every frame instead of
      // creating a new one.
      this.sampleCallback = this._SampleCallback;

      this.boot.Depend(this.aimerId, (obj) =>
      {
      if (NetworkClient.active)
      {
        // The enabler activates the aimer object according to whether this client owns the tower.
        this.enabler.SetActive(obj, this.team.Origin.Mine);
      }
        this.loader.OnStatsLoaded.Event += () =>
        {
          this.ArcLength = this.loader.Get(this.arcLengthStat);

          var shoot = this.GetComponent<ShootAbility>();
          // For example, ArcLength 100 gives (10 + 1) × 2 = 22 dots: one set for the faded arc and
          // one for the live arc.
          int numDots = (this.ArcLength.IntValue / DotSpacing + 1) * 2;

          var missile = GameObject.Instantiate(this.missilePrefab);
          // The preview missile is destroyed together with the tower.
          this.health.DestroyOnDeath.Add(missile);
          this.spawn.InitObject(missile);
          var drawer = missile.GetComponent<MissileDrawer>();
          var physicsStep = missile.GetComponent<LocalPhysicsStep>();
          var b = missile.GetComponent<Bootstrapper>();
          drawer.Drawer = this;
          drawer.Simulating = true;
          // The copy is stepped only by MissileDrawer.Simulate; its own physics step, visual and
          // collider are off so it is never drawn and never hits anything.
          physicsStep.enabled = false;
          b.Depend(this.visualId, (visual) => {
            visual.SetActive(false);
          });
          var c = missile.GetComponent<Collider2D>();
          if (c)
            c.enabled = false;

          this.ShootEntry = new ShootEntry(shoot, missile, drawer, numDots);
          this.ready = true;
          // Starts hidden: the missile is deactivated and the dot lists are empty.
          this.OnShowArc(false);
        };
      });
    }

    private void OnEnable()
    {
      if (NetworkServer.active)
        return;

      this.ability.OnAbilityActivate += this.OnAbility;
      // Handlers are added only off the server. They are removed in OnDisable, which also runs
      // when Start disables a tower this client does not own.
      this.aimer.OnShowArc += this.OnShowArc;
    }
    private void OnDisable()
    {
      if (NetworkServer.active)
        return;

      this.ability.OnAbilityActivate -= this.OnAbility;
      this.aimer.OnShowArc -= this.OnShowArc;
    }

  }
}
