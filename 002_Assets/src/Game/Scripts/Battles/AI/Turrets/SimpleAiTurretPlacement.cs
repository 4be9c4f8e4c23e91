using RalneVia.Utils;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia.SingletonSystem;
using RalneVia;
using System;
using UnityEngine;

namespace Assets.Scripts.Battles.AI.Turrets {
	public class SimpleAiTurretPlacement : DJBehaviour {
		[SerializeField] private EntityId shieldId;
		[SerializeField] private EntityId lanternId;
		[SerializeField] private EntityId shipId;
		[Range(0.0f, 1.0f)][SerializeField] private float nearMyOwnShip;
		[Range(0.0f, 1.0f)][SerializeField] private float nearMyShield;
		[Range(0.0f, 1.0f)][SerializeField] private float hatesEnemyShields;
		[Range(0.0f, 1.0f)][SerializeField] private float nearFrontLine;
		[Range(0.0f, 1.0f)][SerializeField] private float nearEnemyTurret;
		[Range(0.0f, 1.0f)][SerializeField] private float nearFriendlyTurret;
		[Range(0.0f, 1.0f)][SerializeField] private float behindFriendlyTurret;
	}
}
