// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkConnection, the link between the battle server and
// a client, two programs on this machine joined by a TCP socket. A message is framed as UNet frames it (payload size, message id,
// payload); what a side sends in a frame leaves together at the frame's end, as UNet's channel buffer gathers a frame's messages
// into one packet, and the far side hands the whole packet to its handlers on the engine's main thread, in one of its frames, in
// the order it was sent. A side that disconnects says so first, and the other side's Disconnect comes with no error; a link
// that ends without it (the other program gone, the link broken) gives a Disconnect with Timeout, as UNet reports a lost peer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		internal Dictionary<short, NetworkMessageDelegate> handlers;
		internal readonly HashSet<NetworkIdentity> visible = new HashSet<NetworkIdentity>();
		internal Action<NetworkConnection> closed;
		TcpClient socket;
		NetworkStream stream;
		SynchronizationContext main;
		readonly object sending = new object();
		readonly MemoryStream pending = new MemoryStream();
		bool flushing;

		public int hostId;
		public int connectionId;
		public string address;
		public bool isReady;
		public float lastMessageTime;
		public bool isConnected { get; internal set; }
		public NetworkError lastError { get; internal set; }
		public List<PlayerController> playerControllers { get; } = new List<PlayerController>();

		public virtual bool Send(short msgType, MessageBase msg) { return SendByChannel(msgType, msg, 0); }
		public virtual bool SendUnreliable(short msgType, MessageBase msg) { return SendByChannel(msgType, msg, 1); }
		public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			var writer = new NetworkWriter();
			writer.StartMessage(msgType);
			msg.Serialize(writer);
			writer.FinishMessage();
			return SendWriter(writer, channelId);
		}

		public virtual bool SendWriter(NetworkWriter writer, int channelId)
		{
			if (!isConnected) { return false; }
			byte[] data = writer.ToArray();
			lock (sending)
			{
				pending.Write(data, 0, data.Length);
				if (!flushing) { flushing = true; Engine.AtEndOfFrame(Flush); }
			}
			return true;
		}

		// The frame's messages go out as one packet: its size, then the messages.
		void Flush()
		{
			lock (sending)
			{
				flushing = false;
				byte[] packet = new byte[4 + pending.Length];
				BitConverter.GetBytes((int)pending.Length).CopyTo(packet, 0);
				pending.ToArray().CopyTo(packet, 4);
				pending.SetLength(0);
				if (!isConnected || packet.Length == 4) { return; }
				try { stream.Write(packet, 0, packet.Length); }
				catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { Post(() => Close(NetworkError.Timeout)); }
			}
		}

		// The link is closed from this side: the far end is told, this side's handlers are not called.
		public void Disconnect()
		{
			if (!isConnected) { return; }
			var bye = new NetworkWriter();
			bye.StartMessage(MsgType.Disconnect);
			bye.FinishMessage();
			SendWriter(bye, 0);
			Flush();
			isConnected = false;
			isReady = false;
			socket.Close();
			closed?.Invoke(this);
		}

		// The link is up: a reader thread hands what arrives to the main thread.
		internal void Open(TcpClient socket, SynchronizationContext main)
		{
			this.socket = socket;
			this.main = main;
			socket.NoDelay = true;
			stream = socket.GetStream();
			isConnected = true;
			lastError = NetworkError.Ok;
			new Thread(Read) { IsBackground = true, Name = "UNet connection " + connectionId }.Start();
		}

		void Read()
		{
			var header = new byte[4];
			try
			{
				while (true)
				{
					if (!Fill(header)) { break; }
					var packet = new byte[BitConverter.ToInt32(header, 0)];
					if (!Fill(packet)) { break; }
					var messages = new List<(short, byte[])>();
					for (int at = 0; at < packet.Length;)
					{
						int size = BitConverter.ToUInt16(packet, at);
						short msgType = BitConverter.ToInt16(packet, at + 2);
						var payload = new byte[size];
						Array.Copy(packet, at + 4, payload, 0, size);
						messages.Add((msgType, payload));
						at += 4 + size;
					}
					bool bye = messages.Exists(m => m.Item1 == MsgType.Disconnect);
					Post(() =>
					{
						foreach (var (msgType, payload) in messages)
						{
							if (!isConnected) { return; }
							if (msgType == MsgType.Disconnect) { Close(NetworkError.Ok); return; }
							Handle(msgType, new NetworkReader(payload), 0);
						}
					});
					if (bye) { return; }
				}
				Post(() => Close(NetworkError.Timeout));
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
			{
				Post(() => Close(NetworkError.Timeout));
			}
		}

		bool Fill(byte[] buffer)
		{
			for (int read = 0; read < buffer.Length;)
			{
				int n = stream.Read(buffer, read, buffer.Length - read);
				if (n == 0) { return false; }
				read += n;
			}
			return true;
		}

		void Post(Action action) { main.Post(_ => action(), null); }

		// The far end closed the link or it broke: this side's Disconnect handler runs.
		internal void Close(NetworkError error)
		{
			if (!isConnected) { return; }
			isConnected = false;
			isReady = false;
			lastError = error;
			socket.Close();
			closed?.Invoke(this);
			Handle(MsgType.Disconnect, new NetworkReader(), 0);
		}

		internal void Handle(short msgType, NetworkReader reader, int channelId)
		{
			lastMessageTime = Time.time;
			NetworkMessageDelegate handler;
			if (handlers.TryGetValue(msgType, out handler)) { handler(new NetworkMessage { msgType = msgType, conn = this, reader = reader, channelId = channelId }); }
			else if (msgType > MsgType.Highest && LogFilter.logError) { Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId); }
		}

		public override string ToString() { return "hostId: " + hostId + " connectionId: " + connectionId + " isReady: " + isReady; }
	}
}
