/*
 * Describes a game server to connect to: address, port, secure packet, game mode, creation time,
 * region and a format version. It also round-trips that data through JSON. ServerHost builds a
 * region-specific host name from the IPv4 address the first time it is read and caches it. It
 * returns the raw IP when forceUseIP is set or the region has no host format.
 * CreateFromEncodedString returns null for empty or unparseable input rather than throwing.
 */
using System;
using System.Collections.Generic;
using RalneVia.DJLogging;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.PlayFab
{
	public class ServerConnectionData
	{
		public const int CURRENT_VERSION = 1;

		public string IpAddress;
		public int Port;
		public ClientRequest Secret;
		public string GameMode;
		public double TimeCreated;
		public string IPv6Address;
		/// <summary>
		/// Defaults to USCentral, so even default-constructed data maps to a host format.
		/// </summary>
		public string ServerRegion = Region.USCentral.ToString();
		public int version = CURRENT_VERSION;
		public bool forceUseIP;
		/// <summary>
		/// Cache filled lazily by ServerHost; later changes to IpAddress or ServerRegion do not
		/// refresh it.
		/// </summary>
		[NonSerialized] private string host;

		public ServerConnectionData()
		{
		}

		public ServerConnectionData(string ipAddress, int port, ClientRequest secret, string mode, double timeCreated)
		{
			IpAddress = ipAddress;
			Port = port;
			Secret = secret;
			GameMode = mode;
			TimeCreated = timeCreated;
		}

		public ServerConnectionData(string ipAddress, int port, ClientRequest secret, string mode, double timeCreated, string ipv6Address, string region)
		{
			IpAddress = ipAddress;
			Port = port;
			Secret = secret;
			GameMode = mode;
			TimeCreated = timeCreated;
			IPv6Address = ipv6Address;
			ServerRegion = region;
		}

		public string ServerHost
		{
			get
			{
				if (string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(ServerRegion) && regionHostFormats.TryGetValue(ServerRegion, out var hostFormat))
				{
					host = string.Format(hostFormat, IpAddress.Replace('.', '-'));
				}

				// Checked after caching, so setting forceUseIP switches back to the raw IP even
				// once a host has been built.
				if (forceUseIP || string.IsNullOrEmpty(host))
				{
					return IpAddress;
				}

				return host;
			}
		}

		private static Dictionary<string, string> regionHostFormats = new Dictionary<string, string>()
		{
			[Region.USCentral.ToString()] = "ec2-{0}.compute-1.amazonaws.com",
			[Region.USEast.ToString()] = "ec2-{0}.compute-1.amazonaws.com",
			[Region.EUWest.ToString()] = "ec2-{0}.eu-west-1.compute.amazonaws.com",
			[Region.Singapore.ToString()] = "ec2-{0}.ap-southeast-1.compute.amazonaws.com",
			[Region.Japan.ToString()] = "ec2-{0}.ap-northeast-1.compute.amazonaws.com",
			[Region.Brazil.ToString()] = "ec2-{0}.sa-east-1.compute.amazonaws.com",
			[Region.Australia.ToString()] = "ec2-{0}.ap-southeast-2.compute.amazonaws.com",
		};

		/// <summary>
		/// Data written with a version below CURRENT_VERSION counts as out of date.
		/// </summary>
		public bool IsOutOfDate
		{
			get { return version < CURRENT_VERSION; }
		}

		public string EncodeToString()
		{
			return JsonWrapper.SerializeObject(this);
		}

		public static ServerConnectionData CreateFromEncodedString(string encodedData)
		{
			if (string.IsNullOrEmpty(encodedData))
			{
				return null;
			}

			ServerConnectionData connectionData = null;
			try
			{
				connectionData = JsonWrapper.DeserializeObject<ServerConnectionData>(encodedData);
			}
			catch (Exception e)
			{
				//if this fails, then we know the data is corrupted (or old)
				DJLog.LogWarning("Failed to parse server connection data from string: err= %", e.Message);
				// A malformed or incompatible string yields null, so callers must handle null for
				// both empty and bad input.
				return null;
			}

			return connectionData;
		}
	}
}
