// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): the network base classes with their state.
namespace UnityEngine.Networking
{
	public struct NetworkInstanceId
	{
		public NetworkInstanceId(uint value) { Value = value; }
		public uint Value { get; }
		public static NetworkInstanceId Invalid { get { return new NetworkInstanceId(uint.MaxValue); } }
		public bool IsEmpty() { return Value == 0; }
		public override string ToString() { return Value.ToString(); }
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public NetworkInstanceId netId { get; internal set; }
		public bool isServer { get; internal set; }
		public bool isClient { get; internal set; }
		public bool isLocalPlayer { get; internal set; }
		public bool hasAuthority { get; internal set; }
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton { get; internal set; }
	}
}
