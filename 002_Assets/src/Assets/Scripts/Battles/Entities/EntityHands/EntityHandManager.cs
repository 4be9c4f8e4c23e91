/*
 * Runs a player's hand of entity cards, with the server deciding and clients mirroring the result.
 * On the server, SetHand shuffles the cards and puts the lantern at slot 0. The first
 * numCardsInRotation slots become the hand and the rest a draw pile, and one pile card is picked
 * as next. The in-hand ids and the next id go to clients through RpcUpdateHand, which resolves the
 * ids through the spawner and calls SetHand, which there only raises OnNewHand. TryCycle swaps a
 * used card with next and picks a new next. lastSentHand keeps the ids that clients were last
 * sent, so a reconnecting player can be resynced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities.EntityHands
{
public struct HandEntry
{
  public Entity Entity;
  public bool InHand;

  public HandEntry(Entity entity, bool inHand)
  {
    Entity = entity;
    InHand = inHand;
  }
}

[EntityTag]
public class EntityHandManager : DJNetworkBehaviour
{
  //Serialized fields
  [SerializeField] int numCardsInRotation;
  [SerializeField] EntityId lanternId;
  
  //Refs
  [ComponentRef] EntitySpawner spawner;

  public event Action<Entity, Entity, Entity> OnCycle;
  public DJEvent<List<HandEntry>, Entity, bool> OnNewHand = new DJEvent<List<HandEntry>, Entity, bool>();
  [NonSerialized] public List<HandEntry> CurrentHand = new List<HandEntry>();

  bool doCycling;
  Entity nextEntity;
  /// <summary>
  /// Not reset by SetHand, so the search continues from where the previous hand left it.
  /// </summary>
  int nextCardIndex;
  List<string> lastSentHand = new List<string>();
  
  public void SetHand(List<Entity> newHand, bool cycle)
  {
    doCycling = cycle;

    CurrentHand.Clear();
    lastSentHand.Clear();
    foreach(Entity entity in newHand)
    {
      CurrentHand.Add(new HandEntry(entity, true));
    }

    if (NetworkServer.active)
    {
      if (doCycling)
      {
        //Shuffle everything to create a random draw pile
        CurrentHand.Shuffle();
        
        //Find the lantern and swap it to 0
        int index = CurrentHand.IndexOf(h => h.Entity.UnityID, lanternId);
        Assert(index != -1, "Couldn't find lantern in CurrentHand: %", 
            CurrentHand.StringSeparate(h => h.Entity.ID, ", "));
        
        // Swapping the lantern to slot 0 keeps it below numCardsInRotation, so it is always among
        // the cards in hand.
        CurrentHand.Swap(0, index);

        
        Assert(numCardsInRotation <= CurrentHand.Count, "CurrentHand had less items than are in a normal rotation. newHand.Count: %, numCardsInRotation (counting lantern): %", CurrentHand.Count, numCardsInRotation);
        // Example: 8 cards with numCardsInRotation 5 leave slots 0 to 4 in hand and make slots 5
        // to 7 the draw pile.
        for (int i = numCardsInRotation; i < CurrentHand.Count; i++)
        {
          HandEntry entry = CurrentHand[i];
          entry.InHand = false;
          CurrentHand[i] = entry;
        }

        nextEntity = CycleNextCard();
      }

      foreach (HandEntry handEntry in CurrentHand)
      {
        if (handEntry.InHand)
        {
          lastSentHand.Add(handEntry.Entity.ID);
        }
      }

      RpcUpdateHand(lastSentHand.ToArray(), nextEntity == null ? string.Empty : nextEntity.ID, doCycling);
    }

    OnNewHand.Fire(CurrentHand, nextEntity, doCycling);
  }

  Entity CycleNextCard()
  {
    Assert(doCycling, "Called PickRandomNextCard() with doCycling == false");
    Assert(CurrentHand.Count > 0, "CurrentHand.Count was not greater than zero.");
    Assert(CurrentHand.Any(c => !c.InHand), "There were no cards in our big hand with InHand == false");

    // The default entry has a null Entity, so the loop runs at least once. Each pass moves
    // nextCardIndex forward with wraparound until it finds a card that is not in hand. In the
    // 8-card example, starting from index 0 it passes slots 1 to 4 and returns slot 5. The asserts
    // guard against a hand with no such card, where the loop would never end.
    HandEntry entry = default(HandEntry);
    while (entry.Entity == null || entry.InHand)
    {
      nextCardIndex = (nextCardIndex + 1) % CurrentHand.Count;
      entry = CurrentHand[nextCardIndex];
    }

    Assert(entry.Entity != null, "Did not select a card.");
    return entry.Entity;
  }

  //Only called on server
  public void TryCycle(Entity oldEntity)
  {
    if(!doCycling)
      return;
    
    // The lantern never cycles out, so playing it leaves the hand and next card unchanged.
    if(oldEntity.UnityID == lanternId)
      return;
    
    for (int i = 0; i < CurrentHand.Count; i++)
    {
      HandEntry entry = CurrentHand[i];
      // The next card joins the hand and the played card returns to the pile, so the count in hand
      // stays the same.
      if (entry.Entity == nextEntity)
      {
        entry.InHand = true;
        CurrentHand[i] = entry;
      }
      else if (entry.Entity == oldEntity)
      {
        entry.InHand = false;
        CurrentHand[i] = entry;
      }
    }

    for (int i = 0; i < lastSentHand.Count; i++)
    {
      if (lastSentHand[i] == oldEntity.ID)
      {
        // Only the first matching id is replaced, keeping the list that ResyncHand sends in step
        // with the hand.
        lastSentHand[i] = nextEntity.ID;
        break;
      }
    }

    // Kept because CycleNextCard overwrites nextEntity, and clients need both the card just drawn
    // and the new next card.
    Entity cachedNext = nextEntity;
    nextEntity = CycleNextCard();

    RpcCycle(oldEntity.ID, cachedNext.ID, nextEntity.ID);
  }
  
  [ClientRpc]
  void RpcCycle(string oldId, string newId, string nextId)
  {
    Entity old = spawner.GetEntityForId(oldId);
    Entity @new = spawner.GetEntityForId(newId);
    Entity next = spawner.GetEntityForId(nextId);
    OnCycle.Fire(old, @new, next);
  }

  [ServerCallback]
  void ResyncHand(GameObject player)
  {
    // Besides the ServerCallback attribute, this checks explicitly that a server is running before
    // sending the current hand again to clients.
    if(!NetworkServer.active)
      return;
    
    RpcUpdateHand(lastSentHand.ToArray(), nextEntity == null ? string.Empty : nextEntity.ID, doCycling);
  }

  [ClientRpc]
  void RpcUpdateHand(string[] newHand, string nextCard, bool cycle)
  {
    doCycling = cycle;
    if(!nextCard.IsNullOrEmpty())
    {
      // When nextCard is empty, nextEntity keeps its previous value.
      nextEntity = spawner.GetEntityForId(nextCard);
    }
    
    List<Entity> entries = newHand.Select(id => spawner.GetEntityForId(id)).ToList();
    SetHand(entries, cycle);
  }

  protected override void Awake()
  {
    base.Awake();
    
    // Subscribes through Depend so that ResyncHand is attached to PlayerSpawner's reconnect event,
    // letting a returning player receive the current hand.
    Singletons.Depend<PlayerSpawner>(p => p.OnPlayerReconnected += ResyncHand);
  }
  void OnDestroy()
  {
    if(!App.Closing)
    {
      Singletons.Depend<PlayerSpawner>(p => p.OnPlayerReconnected -= ResyncHand);
    }
  }
}
}
