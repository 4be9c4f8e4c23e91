using Assets.Plugins;
using RalneVia;
using Assets.Scripts.Utilities;

namespace AssemblyCSharp
{
	/// <summary>
	/// This sets a game id for the server when it loads
	/// </summary>
	public class ServerBI : DJBehaviour
	{
		protected void Start()
		{
			Singletons.Depend<BIManager>((BIManager bi) =>
			{
				// Without a game_id command line argument, as when the server runs in the editor,
				// the id falls back to EditorServer.
				string gameId = CommandLineArgs.Get("game_id", false) ?? "EditorServer";
				bi.SetPlayerID("Playfab-" + gameId);
			});
		}
	}
}
