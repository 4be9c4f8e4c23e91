/*
 * Tracks one player's gold in a synced currency value, clamped between 0 and a max gold stat.
 * Purchases price an entity through a cost stat keyed by the entity's ID. Every write goes through
 * SetCurrency, which clamps the value, adds any rise to EarnedCurrency, raises RecordCurrency to
 * the new high and then fires the change events. Start wires the max-gold range and the update
 * listeners. On the server it also sets the starting gold and turns earning on and off with match
 * start and end. On clients the component registers itself as a singleton and removes itself on
 * destroy.
 */
using System;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players {
	[PlayerTag]
	public partial class PlayerCurrency : DJNetworkBehaviour, Singleton {
		[SerializeField] private Stat costStat;
		[ComponentRef] private StaticEntityStatLoader staticStats;
		[ComponentRef] private StatLoader stats;
		[ComponentRef] private SyncCurrency currency;
		public int MaxGold { get; private set; }
		[SerializeField] private Stat maxGoldStat;
		[SerializeField] private Stat startingGoldStat;
		private StatValue startingGold;
		
		public int CurrencyInt => (int) currency.Value;
		private int lastCurrencyInt;
		public float Currency => currency.Value;
		public float RecordCurrency { get; private set; }
		public float SpentCurrency { get; private set; }
		public float EarnedCurrency { get; private set; }
		
		public event Action<int> OnCurrencyChangeInt;
		public FloatEvent OnCurrencyChange;
		public FloatEvent OnCurrencyDelta;
		public IntVector2Event OnGoldAdded;
		public OneTimeEvent<int> OnMaxGoldLoaded = new OneTimeEvent<int>();
		
		private GameLifeCycle gameLifeCycle;
		public EmptyEvent OnNotEnoughMoney;

		/// <summary>
		/// Deducts only when the whole cost fits. With 30 gold an entity costing 30 succeeds, while
		/// one costing 31 returns false and leaves the gold unchanged.
		/// </summary>
		public bool Purchase(Entity data) {
			int cost = staticStats.Get(data.ID, costStat).IntValue;

			if (cost <= Currency) {
				Consume(cost);
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Returns the same looked-up cost through Add. SetCurrency sees a positive delta, so the
		/// refund counts as earned and is not taken off SpentCurrency.
		/// </summary>
		public void Unpurchase(Entity data) {
			int cost = staticStats.Get(data.ID, costStat).IntValue;
			
			Add(cost);
		}
		
		public void Add(int ammount) {
			SetCurrency(Currency + ammount);
		}
		
		/// <summary>
		/// Only the server changes the value, but OnGoldAdded fires on every peer with the amount
		/// and the position to show it at.
		/// </summary>
		public void Add(int amount, Vector2 displayPosition) {
			if (NetworkServer.active) {
				SetCurrency(Currency + amount);
			}
			
			OnGoldAdded.Invoke(amount, displayPosition);
		}

		/// <summary>
		/// SpentCurrency grows by the requested amount, not by the change left after SetCurrency
		/// clamps to the range.
		/// </summary>
		public void Consume(int amount) {
			SetCurrency(Currency - amount);
			SpentCurrency += amount;
		}

		/// <summary>
		/// The float event fires on every call, but the int event fires only when the truncated
		/// value changes. Going from 10.2 to 10.7 raises only the float event, while going from
		/// 10.7 to 11.0 raises both.
		/// </summary>
		private void CurrencyChanged(float value) {
			OnCurrencyChange.Invoke(value);
			
			int intCurrency = (int) value;
			if (intCurrency != lastCurrencyInt) {
				lastCurrencyInt = intCurrency;
				OnCurrencyChangeInt.Fire(lastCurrencyInt);
			}
		}

		private void Start() {
			// Once the max gold stat is available, its integer value becomes the upper bound of
			// the synced range, with 0 as the lower bound, and is announced through
			// OnMaxGoldLoaded.
			stats.Depend(maxGoldStat, g => {
				MaxGold = g.IntValue;
				currency.SetRange(0, MaxGold);
				OnMaxGoldLoaded.Fire(MaxGold);
			});
			
			// After subscribing, the two direct calls push the value held at start to listeners so
			// they do not wait for the next change.
			currency.ValueUpdate.Add(CurrencyChanged);
			currency.ValueDeltaUpdate.Add(value => OnCurrencyDelta.Invoke(value));
			CurrencyChanged(Currency);
			OnCurrencyDelta.Invoke(Currency);
			
			// Server only: earning follows the match lifecycle. The starting gold goes through
			// SetCurrency, so it also counts toward EarnedCurrency and RecordCurrency.
			if (NetworkServer.active) {
				gameLifeCycle = Singletons.Get<GameLifeCycle>();
				gameLifeCycle.OnMatchStart += () => currency.SetEarning(true);
				gameLifeCycle.OnMatchEnd += garbage => currency.SetEarning(false);
			
				startingGold = stats.Get(startingGoldStat, false);
				SetCurrency(startingGold.Value);
			}
			
			if (NetworkClient.active) {
				Singletons.Register(this);
			}
		}

		private void SetCurrency(float value) {
			// Clamps first and measures the gain against the value before the write. At 90 of max
			// 100, setting 120 stores 100 and adds 10 to EarnedCurrency.
			value = currency.ClampToRange(value);
			float deltaEarned = value - Currency;
			
			if (deltaEarned > 0) {
				EarnedCurrency += deltaEarned;
			}
			
			currency.SetValue(value, true);
			
			// RecordCurrency keeps the highest value read back after any write.
			if (RecordCurrency < Currency) {
				RecordCurrency = Currency;
			}
			
			CurrencyChanged(value);
			
			OnCurrencyDelta.Invoke(value - Currency);
		}

		private void OnDestroy() {
			// Removal is skipped while the app is closing.
			if (!App.Closing) {
				Singletons.Remove<PlayerCurrency>();
			}
		}
	}
}
