using System.Linq;
using Assets.Scripts.Battles;
using Assets.Scripts.NetworkComms;
using RalneVia.SingletonSystem;
using Tests.Start;
using UnityEngine.Networking;
using Xunit;

namespace Tests.Network
{
	public class NetworkTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		[Fact]
		public void N1_the_server_program_listens_on_its_port_and_a_client_joins_its_battle_scene()
		{
			Client.NewDevice();
			using (var server = new Server())
			{
				Client.StartIntoMetagame();
				server.Join();
				Assert.True(Server.RunUntil(() => NetworkingManager.Instance.OnClientConnectedEvent.Fired && Singletons.IsRegistered<PlayerSpawner>()
					&& Singletons.Get<PlayerSpawner>().netId.Value != 0), "the client never got the battle's network objects:\n" + server.Log);
				var spawner = Singletons.Get<PlayerSpawner>();
				Assert.True(spawner.isClient);
				Assert.False(spawner.isServer);
				Assert.False(NetworkServer.active);
				Assert.True(ClientScene.ready);
				Assert.DoesNotContain(ClientScene.localPlayers, p => p != null && p.IsValid);
			}
		}
	}
}
