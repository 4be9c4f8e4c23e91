using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Loading;
using Assets.Scripts.UI;
using RalneVia;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Metagame.Selection;
using RalneVia.SingletonSystem;
using Assets.Scripts.PlayFab;

namespace Assets.Scripts.Metagame
{
	public class ServerPlayerLoader : DJBehaviour, Singleton
	{
		
	}
}
