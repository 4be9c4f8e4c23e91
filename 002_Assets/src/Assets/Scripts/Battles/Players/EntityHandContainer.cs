/*
 * Shares each player's deck contents at match start so the end screen can show both sides'
 * turrets. On the server it waits for the GameLifeCycle and PlayerEntityDecks singletons. At match
 * start, RetrieveDeck splits the decks into this player's and the enemy's by comparing each deck
 * key with myId, then sends both arrays to clients. Clients store them and pass them, with their
 * own myId, to the end screen display. myId comes from the PlayerReference set event, so it must
 * arrive before the match starts.
 */
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Tag = Assets.Scripts.Battles.Entities.Tagging.Tag;

namespace Assets.Scripts.Battles.Players {
  public class EntityHandContainer : DJNetworkBehaviour {

    [HideInInspector] public string[] MyTurretCollection;
    [HideInInspector] public string[] EnemyTurretCollection;
    private string myId;

    [ComponentRef] private PlayerReference playerReference;

    private PlayerEntityDecks playerDecks;
    private GameLifeCycle gameLifeCycle;

    protected override void Awake() {
      base.Awake();
      playerReference.OnSetPlayer += OnPlayerSet;

      if (NetworkServer.active) {
        Singletons
          .MultiDepend()
          .Depend<GameLifeCycle>(cycle => {
                                   gameLifeCycle = cycle;
                                   gameLifeCycle.OnMatchStart += RetrieveDeck;
                                 })
          .Depend<PlayerEntityDecks>(decks => playerDecks = decks);
      }
    }

    private void OnPlayerSet(GameObject player) {
      myId = GetComponent<PlayerReference>().Player.GetComponent<PlayerID>().ID;
    }

    private void RetrieveDeck() {
      if (!NetworkServer.active) return;
      // Get the entities from each player.
      foreach (var kvp in playerDecks.Decks) {
        // Get this player's entities.
        if (kvp.Key == myId)
          MyTurretCollection = kvp.Value.Keys.ToArray();
        else
          EnemyTurretCollection = kvp.Value.Keys.ToArray();
      }
      // Give it to them.
      RpcRecieveTurretList(MyTurretCollection, EnemyTurretCollection);
    }

    [ClientRpc]
    private void RpcRecieveTurretList(string[] myList, string[] theirList) {
      MyTurretCollection = myList;
      EnemyTurretCollection = theirList;
      var screen = FindObjectOfType<EndScreenTurretCardDisplay>();
      screen.SetUpLists(MyTurretCollection, EnemyTurretCollection, myId);
    }

    private void OnDestroy() {
      playerReference.OnSetPlayer -= OnPlayerSet;
      if (NetworkServer.active) {
        gameLifeCycle.OnMatchStart -= RetrieveDeck;
      }
    }
  }
}
