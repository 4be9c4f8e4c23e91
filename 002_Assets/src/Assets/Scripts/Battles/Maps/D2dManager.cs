/*
 * Queues terrain edits, either circular stamps cut from destructible terrain or spawned land
 * blocks, and applies them in order from a coroutine that Update starts. On the server, Stamp and
 * SpawnLandBlock also broadcast the edit by ClientRpc so clients queue it too. Every queued
 * command is kept in allCommands so a reconnecting player can be sent the whole history through
 * TargetRpcs. After each edit the terrain manager is notified, which is what makes GameGrid
 * rebuild. Charred ground sprites are shown only on clients, from a pool fetched in Start.
 */
namespace Assets.Scripts.Battles.Maps
{
  using System.Collections;
  using System.Collections.Generic;

  using Assets.Scripts.PlayFab;
  using Assets.Scripts.Pooling;
  using Assets.Scripts.Utilities;

  using RalneVia;
  using RalneVia.SingletonSystem;

  using UnityEngine;
  using UnityEngine.Networking;

  using Destructible2D;

  public partial class D2dManager : DJNetworkBehaviour, Singleton
  {
    [SerializeField]
    private LayerMask stampMask;

    [SerializeField]
    private LayerMask worldMask;

    [SerializeField]
    private Texture2D stampTexture;

    [SerializeField]
    private PoolId charredGroundId;

    [SerializeField]
    private GameObject landBuilderLandPrefab;

    /// <summary>
    /// allCommands keeps every command ever queued, for replay. commandsToExecute collects new
    /// commands, and doingCommands holds the batch being run, so commands arriving during a yield
    /// wait for the next batch.
    /// </summary>
    private List<LandChangeCommand> allCommands = new List<LandChangeCommand>();
    private Queue<LandChangeCommand> commandsToExecute = new Queue<LandChangeCommand>();
    private Queue<LandChangeCommand> doingCommands = new Queue<LandChangeCommand>();

    [SingletonRef]
    private TerrainManager terrain;

    /// <summary>
    /// Stops Update from starting a second coroutine while one batch is still running;
    /// ExecuteCommands clears it when it finishes.
    /// </summary>
    private bool executingCommands;

    private ObjectPoolQueue pool;

    /// <summary>
    /// Rises with each charred sprite and land block, so later edits draw above earlier ones.
    /// </summary>
    private int sortingOrder = 1;

    [ClientRpc]
    private void RpcSpawnLandBlock(Vector2 position, float scale)
    {
      SpawnLandBlock(position, scale);
    }

    [TargetRpc]
    private void TargetSpawnLandBlock(NetworkConnection target, Vector2 position, float scale)
    {
      // Queues directly instead of calling SpawnLandBlock, so a replayed block is not broadcast
      // again.
      AddCommand(new SpawnCommand(position, scale));
    }

    public void SpawnLandBlock(Vector2 position, float scale)
    {
      if (NetworkServer.active)
      {
        RpcSpawnLandBlock(position, scale);
      }

      SpawnCommand command = new SpawnCommand(position, scale);

      AddCommand(command);
    }

    [ClientRpc]
    private void RpcStamp(Vector2 position, float radius, bool threaded)
    {
      Stamp(position, radius, threaded);
    }

    [TargetRpc]
    private void TargetStamp(NetworkConnection target, Vector2 position, float radius, bool threaded)
    {
      AddCommand(new StampCommand(position, radius, threaded));
    }

    public void Stamp(Vector2 position, float radius, bool threaded = true)
    {
      if (NetworkServer.active)
      {
        // The server drops stamps that touch no world collider; clients do not repeat this check
        // and queue whatever they receive.
        Collider2D overlap = Physics2D.OverlapCircle(position, radius, worldMask);
        if (overlap == null)
        {
          return;
        }

        RpcStamp(position, radius, threaded);
      }

      StampCommand command = new StampCommand(position, radius, threaded);

      AddCommand(command);
    }

    private void AddCommand(LandChangeCommand command)
    {
      commandsToExecute.Enqueue(command);

      allCommands.Add(command);
    }

    /// <summary>
    /// Snapshots the pending queue, then for each command sets the global D2d threading flag,
    /// applies it, and raises a terrain change. The flag is restored to true afterwards.
    /// </summary>
    private IEnumerator ExecuteCommands()
    {
      while (commandsToExecute.Count > 0)
      {
        doingCommands.Enqueue(commandsToExecute.Dequeue());
      }

      foreach (LandChangeCommand command in doingCommands)
      {
        D2dPolygonCollider.DoThreadedD2d = command.Threaded;

        StampCommand stamp = command as StampCommand;
        SpawnCommand spawn = command as SpawnCommand;

        if (stamp != null)
        {
          // The radius is used as both width and height, so radius 2 gives a 2 by 2 stamp and
          // charred sprite scale.
          Vector2 size = Vector2.one * stamp.Radius;

          Matrix4x4 matrix = D2dDestructible.CalculateStampMatrix(stamp.Position, size, 0);
          Coroutine yieldInstruction = StartCoroutine(D2dDestructible.StampAll(
            matrix,
            stampTexture,
            1,
            stamp.Position,
            size,
            stampMask));

          // Waits for the stamp coroutine only when threaded; unthreaded commands, such as
          // reconnect replays, go on without yielding.
          if (D2dPolygonCollider.DoThreadedD2d)
          {
            yield return yieldInstruction;
          }

          // Only clients fetch the pool in Start, so the charred sprite is placed only there.
          if (NetworkClient.active)
          {
            GameObject charredGround = pool.DequeueGameObject();
            charredGround.transform.position = stamp.Position;
            charredGround.transform.localScale = size;
            charredGround.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
            ++sortingOrder;

            charredGround.SetActive(true);
          }

          terrain.RaiseOnTerrainChanged(stamp.Position, stamp.Radius);
        }
        else if (spawn != null)
        {
          GameObject landBlock = Instantiate(
            landBuilderLandPrefab,
            spawn.Position,
            Quaternion.identity);

          landBlock.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
          ++sortingOrder;

          landBlock.transform.localScale = new Vector3(spawn.Scale, spawn.Scale, 1);

          terrain.RaiseOnTerrainChanged(spawn.Position, spawn.Scale);
        }
      }

      D2dPolygonCollider.DoThreadedD2d = true;

      doingCommands.Clear();

      // Cleared last, so commands that arrived during this batch start a new one on the next
      // Update.
      executingCommands = false;
    }

    private abstract partial class LandChangeCommand
    {
      protected LandChangeCommand()
      {
      }

      /// <summary>
      /// Defaults to threaded; SpawnCommand never changes it.
      /// </summary>
      public bool Threaded = true;

      public Vector2 Position;
    }

    private class StampCommand : LandChangeCommand
    {
      public StampCommand(Vector2 position, float radius, bool threaded)
      {
        Position = position;
        Radius = radius;
        Threaded = threaded;
      }

      public float Radius;
    }

    private class SpawnCommand : LandChangeCommand
    {
      public SpawnCommand(Vector2 position, float scale)
      {
        Position = position;
        Scale = scale;
      }

      public float Scale;
    }

    private void Update()
    {
      if (commandsToExecute.Count > 0 && !executingCommands)
      {
        executingCommands = true;

        StartCoroutine(ExecuteCommands());
      }
    }

    /// <summary>
    /// Finds the reconnecting player's connection and resends every recorded command in its
    /// original order, with stamps marked unthreaded.
    /// </summary>
    private void OnReconnect(GameObject player)
    {
      NetworkConnection connection = Singletons.Get<PlayFabPlayers>().GetPlayer(p => p.PlayerObject == player).Connection;

      foreach (LandChangeCommand command in allCommands)
      {
        StampCommand stamp = command as StampCommand;
        SpawnCommand spawn = command as SpawnCommand;

        if (stamp != null)
        {
          TargetStamp(connection, stamp.Position, stamp.Radius, false);
        }
        else if (spawn != null)
        {
          TargetSpawnLandBlock(connection, spawn.Position, spawn.Scale);
        }
      }
    }

    protected override void Awake()
    {
      base.Awake();
      Singletons.Register(this);
      // Subscribes in Awake so reconnect replays work on the server; OnDestroy removes the
      // handler.
      Singletons.Depend<PlayerSpawner>(s => s.OnPlayerReconnected += OnReconnect);
    }

    private void Start()
    {
      if (NetworkClient.active)
      {
        Singletons.Depend<PoolManager>(m => pool = m.GetPool(charredGroundId));
      }
    }

    private void OnDestroy()
    {
      if (!App.Closing)
      {
        Singletons.Remove<D2dManager>();
        Singletons.Depend<PlayerSpawner>(s => s.OnPlayerReconnected -= OnReconnect);
      }
    }
  }
}
