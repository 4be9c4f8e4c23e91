// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): messages and their binary serialization (NetworkWriter,
// NetworkReader, little-endian, packed unsigned integers as 7-bit groups, objects by netId), message ids, errors and log levels.
// Values of the types UNet sends as Rpc and Command arguments and as SyncVars are written and read by their type.
using System;
using System.IO;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation, VersionMismatch, CRCMismatch, DNSFailure, UsageError }

	/// <summary>
	/// Only some of UNet's message ids are defined here; the ones that are keep UNet's own values.
	/// </summary>
	public class MsgType
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Owner = 4;
		public const short Command = 5;
		public const short UpdateVars = 8;
		public const short ObjectSpawnScene = 10;
		public const short SpawnFinished = 12;
		public const short ObjectHide = 13;
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;
		public const short Ready = 35;
		public const short NotReady = 36;
		public const short AddPlayer = 37;
		public const short RemovePlayer = 38;
		public const short Highest = 47;
	}

	public static class LogFilter
	{
		public enum FilterLevel { Developer = 0, Debug = 1, Info = 2, Warn = 3, Error = 4, Fatal = 5 }
		public static int currentLogLevel = (int)FilterLevel.Info;
		public static bool logDev { get { return currentLogLevel <= (int)FilterLevel.Developer; } }
		public static bool logDebug { get { return currentLogLevel <= (int)FilterLevel.Debug; } }
		public static bool logInfo { get { return currentLogLevel <= (int)FilterLevel.Info; } }
		public static bool logWarn { get { return currentLogLevel <= (int)FilterLevel.Warn; } }
		public static bool logError { get { return currentLogLevel <= (int)FilterLevel.Error; } }
	}

	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader) { }
		public virtual void Serialize(NetworkWriter writer) { }
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;
		public int channelId;
		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { var msg = new TMsg(); msg.Deserialize(reader); return msg; }
		public void ReadMessage<TMsg>(TMsg msg) where TMsg : MessageBase { msg.Deserialize(reader); }
	}

	public class NetworkWriter
	{
		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter writer;

		public NetworkWriter() { writer = new BinaryWriter(stream); }

		public short Position { get { return (short)stream.Position; } }
		public void SeekZero() { stream.SetLength(0); }
		public byte[] ToArray() { return stream.ToArray(); }
		public byte[] AsArray() { return stream.GetBuffer(); }

		// A message is a ushort payload size and a short message id, then the payload; FinishMessage fills in the size.
		public void StartMessage(short msgType) { SeekZero(); writer.Write((ushort)0); writer.Write(msgType); }
		public void FinishMessage()
		{
			long end = stream.Position;
			stream.Position = 0;
			writer.Write((ushort)(end - 4));
			stream.Position = end;
		}

		public void Write(byte value) { writer.Write(value); }
		public void Write(sbyte value) { writer.Write(value); }
		public void Write(short value) { writer.Write(value); }
		public void Write(ushort value) { writer.Write(value); }
		public void Write(int value) { writer.Write(value); }
		public void Write(uint value) { writer.Write(value); }
		public void Write(long value) { writer.Write(value); }
		public void Write(ulong value) { writer.Write(value); }
		public void Write(float value) { writer.Write(value); }
		public void Write(double value) { writer.Write(value); }
		public void Write(decimal value) { writer.Write(value); }
		public void Write(bool value) { writer.Write(value); }
		public void Write(char value) { writer.Write(value); }
		/// <summary>
		/// This writes BinaryWriter's own length prefix (a byte count in 7-bit groups) and then
		/// UTF-8 bytes. UNet instead writes a ushort byte count and throws on over-long strings.
		/// ReadString reads back only this stub's form.
		/// </summary>
		public void Write(string value) { writer.Write(value ?? ""); }
		public void Write(byte[] buffer, int count) { writer.Write(buffer, 0, count); }
		public void Write(byte[] buffer, int offset, int count) { writer.Write(buffer, offset, count); }
		public void WriteBytesAndSize(byte[] buffer, int count) { Write((ushort)(buffer == null ? 0 : count)); if (buffer != null) { writer.Write(buffer, 0, count); } }
		public void WriteBytesFull(byte[] buffer) { WriteBytesAndSize(buffer, buffer == null ? 0 : buffer.Length); }
		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Vector4 value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
		public void Write(Color32 value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
		public void Write(Rect value) { Write(value.x); Write(value.y); Write(value.width); Write(value.height); }
		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
		public void Write(NetworkIdentity value) { Write(value != null ? value.netId : NetworkInstanceId.Zero); }
		public void Write(GameObject value) { Write(value != null ? value.GetComponent<NetworkIdentity>() : null); }
		public void Write(Transform value) { Write(value != null ? value.gameObject : null); }
		public void Write(MessageBase msg) { msg.Serialize(this); }

		// A value by its declared type, as the weaver writes Rpc and Command arguments and SyncVars; enums go as their int value.
		internal void WriteValue(Type type, object value)
		{
			if (type.IsEnum) { Write(Convert.ToInt32(value)); }
			else if (type == typeof(bool)) { Write((bool)value); }
			else if (type == typeof(byte)) { Write((byte)value); }
			else if (type == typeof(sbyte)) { Write((sbyte)value); }
			else if (type == typeof(short)) { Write((short)value); }
			else if (type == typeof(ushort)) { Write((ushort)value); }
			else if (type == typeof(int)) { WritePackedUInt32((uint)(int)value); }
			else if (type == typeof(uint)) { WritePackedUInt32((uint)value); }
			else if (type == typeof(long)) { WritePackedUInt64((ulong)(long)value); }
			else if (type == typeof(ulong)) { WritePackedUInt64((ulong)value); }
			else if (type == typeof(float)) { Write((float)value); }
			else if (type == typeof(double)) { Write((double)value); }
			else if (type == typeof(char)) { Write((char)value); }
			else if (type == typeof(string)) { Write((string)value); }
			else if (type == typeof(Vector2)) { Write((Vector2)value); }
			else if (type == typeof(Vector3)) { Write((Vector3)value); }
			else if (type == typeof(Vector4)) { Write((Vector4)value); }
			else if (type == typeof(Quaternion)) { Write((Quaternion)value); }
			else if (type == typeof(Color)) { Write((Color)value); }
			else if (type == typeof(Color32)) { Write((Color32)value); }
			else if (type == typeof(Rect)) { Write((Rect)value); }
			else if (type == typeof(NetworkInstanceId)) { Write((NetworkInstanceId)value); }
			else if (type == typeof(GameObject)) { Write((GameObject)value); }
			else if (type == typeof(NetworkIdentity)) { Write((NetworkIdentity)value); }
			else if (type == typeof(Transform)) { Write((Transform)value); }
			else if (type == typeof(NetworkConnection)) { }
			else if (typeof(MessageBase).IsAssignableFrom(type)) { ((MessageBase)value).Serialize(this); }
			else if (type.IsArray)
			{
				var array = (Array)value;
				WritePackedUInt32(array == null ? 0u : (uint)array.Length + 1);
				if (array != null) { foreach (object item in array) { WriteValue(type.GetElementType(), item); } }
			}
			else { throw new ArgumentException("UNet cannot send a value of type " + type); }
		}
		public void WritePackedUInt32(uint value) { WritePackedUInt64(value); }
		/// <summary>
		/// The value goes out in 7-bit groups, lowest first, with the high bit set on every byte
		/// but the last, so 300 gives 0xAC 0x02. UNet's packed form differs: values up to 240 fit
		/// in one byte with no flag bit. These bytes therefore match only this stub's
		/// ReadPackedUInt64.
		/// </summary>
		public void WritePackedUInt64(ulong value)
		{
			while (value >= 0x80) { writer.Write((byte)(value | 0x80)); value >>= 7; }
			writer.Write((byte)value);
		}
	}

	public class NetworkReader
	{
		readonly MemoryStream stream;
		readonly BinaryReader reader;

		public NetworkReader() : this(new byte[0]) { }
		public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }
		public NetworkReader(byte[] buffer) { stream = new MemoryStream(buffer, false); reader = new BinaryReader(stream); }

		public uint Position { get { return (uint)stream.Position; } }
		public int Length { get { return (int)stream.Length; } }
		public void SeekZero() { stream.Position = 0; }

		public byte ReadByte() { return reader.ReadByte(); }
		public sbyte ReadSByte() { return reader.ReadSByte(); }
		public short ReadInt16() { return reader.ReadInt16(); }
		public ushort ReadUInt16() { return reader.ReadUInt16(); }
		public int ReadInt32() { return reader.ReadInt32(); }
		public uint ReadUInt32() { return reader.ReadUInt32(); }
		public long ReadInt64() { return reader.ReadInt64(); }
		public ulong ReadUInt64() { return reader.ReadUInt64(); }
		public float ReadSingle() { return reader.ReadSingle(); }
		public double ReadDouble() { return reader.ReadDouble(); }
		public decimal ReadDecimal() { return reader.ReadDecimal(); }
		public bool ReadBoolean() { return reader.ReadBoolean(); }
		public char ReadChar() { return reader.ReadChar(); }
		public string ReadString() { return reader.ReadString(); }
		public byte[] ReadBytes(int count) { return reader.ReadBytes(count); }
		public byte[] ReadBytesAndSize() { return ReadBytes(ReadUInt16()); }
		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Vector4 ReadVector4() { return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color32 ReadColor32() { return new Color32(ReadByte(), ReadByte(), ReadByte(), ReadByte()); }
		public Rect ReadRect() { return new Rect(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
		// The object of that netId on this side: the server's own, or the client's copy.
		public GameObject ReadGameObject()
		{
			NetworkInstanceId id = ReadNetworkId();
			return id.IsEmpty() ? null : NetworkServer.active ? NetworkServer.FindLocalObject(id) : ClientScene.FindLocalObject(id);
		}
		public NetworkIdentity ReadNetworkIdentity() { GameObject go = ReadGameObject(); return go != null ? go.GetComponent<NetworkIdentity>() : null; }
		public Transform ReadTransform() { GameObject go = ReadGameObject(); return go != null ? go.transform : null; }
		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { var msg = new TMsg(); msg.Deserialize(this); return msg; }
		public uint ReadPackedUInt32() { return checked((uint)ReadPackedUInt64()); }

		internal object ReadValue(Type type)
		{
			if (type.IsEnum) { return Enum.ToObject(type, ReadInt32()); }
			if (type == typeof(bool)) { return ReadBoolean(); }
			if (type == typeof(byte)) { return ReadByte(); }
			if (type == typeof(sbyte)) { return ReadSByte(); }
			if (type == typeof(short)) { return ReadInt16(); }
			if (type == typeof(ushort)) { return ReadUInt16(); }
			if (type == typeof(int)) { return (int)ReadPackedUInt32(); }
			if (type == typeof(uint)) { return ReadPackedUInt32(); }
			if (type == typeof(long)) { return (long)ReadPackedUInt64(); }
			if (type == typeof(ulong)) { return ReadPackedUInt64(); }
			if (type == typeof(float)) { return ReadSingle(); }
			if (type == typeof(double)) { return ReadDouble(); }
			if (type == typeof(char)) { return ReadChar(); }
			if (type == typeof(string)) { return ReadString(); }
			if (type == typeof(Vector2)) { return ReadVector2(); }
			if (type == typeof(Vector3)) { return ReadVector3(); }
			if (type == typeof(Vector4)) { return ReadVector4(); }
			if (type == typeof(Quaternion)) { return ReadQuaternion(); }
			if (type == typeof(Color)) { return ReadColor(); }
			if (type == typeof(Color32)) { return ReadColor32(); }
			if (type == typeof(Rect)) { return ReadRect(); }
			if (type == typeof(NetworkInstanceId)) { return ReadNetworkId(); }
			if (type == typeof(GameObject)) { return ReadGameObject(); }
			if (type == typeof(NetworkIdentity)) { return ReadNetworkIdentity(); }
			if (type == typeof(Transform)) { return ReadTransform(); }
			if (type == typeof(NetworkConnection)) { return ClientScene.readyConnection; }
			if (typeof(MessageBase).IsAssignableFrom(type)) { var msg = (MessageBase)Activator.CreateInstance(type); msg.Deserialize(this); return msg; }
			if (type.IsArray)
			{
				uint count = ReadPackedUInt32();
				if (count == 0) { return null; }
				Array array = Array.CreateInstance(type.GetElementType(), (int)count - 1);
				for (int i = 0; i < array.Length; i++) { array.SetValue(ReadValue(type.GetElementType()), i); }
				return array;
			}
			throw new ArgumentException("UNet cannot read a value of type " + type);
		}
		public ulong ReadPackedUInt64()
		{
			ulong value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = ReadByte();
				value |= (ulong)(b & 0x7F) << shift;
				if (b < 0x80) { return value; }
			}
		}
		public override string ToString() { return "NetBuf sz:" + Length + " pos:" + Position; }
	}
}

namespace UnityEngine.Networking.NetworkSystem
{
	public class EmptyMessage : MessageBase { }
}
