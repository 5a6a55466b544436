// Part of the engine stand-in: device services - Ping (probes loopback addresses only), Handheld movies (logged), SystemInfo.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Pings an address on a background thread. Only loopback addresses (127.x, ::1, localhost) are really probed;
	/// any other address is never sent anything and fails at once with time -1.
	/// </summary>
	public sealed class Ping
	{
		volatile bool done;
		volatile int result = -1;

		public Ping(string address)
		{
			ip = address;
			IPAddress target = LoopbackAddress(address);
			if (target == null) { done = true; return; }
			Task.Run(() => { result = Probe(target); done = true; });
		}

		public string ip { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>Round trip in milliseconds once done; -1 while pending or when it failed.</summary>
		public int time { get { return done ? result : -1; } }

		static IPAddress LoopbackAddress(string address)
		{
			if (string.IsNullOrWhiteSpace(address)) return null;
			string a = address.Trim();
			if (string.Equals(a, "localhost", StringComparison.OrdinalIgnoreCase)) return IPAddress.Loopback;
			IPAddress parsed;
			if (IPAddress.TryParse(a.Trim('[', ']'), out parsed) && IPAddress.IsLoopback(parsed)) return parsed;
			return null;
		}

		static int Probe(IPAddress target)
		{
			try
			{
				using (var icmp = new System.Net.NetworkInformation.Ping())
				{
					var reply = icmp.Send(target, 1000);
					if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) return (int)reply.RoundtripTime;
				}
			}
			catch (Exception) { }
			// No ICMP here (no permission): a TCP connection attempt answers too - accepted or refused both mean the host is there.
			Stopwatch watch = Stopwatch.StartNew();
			try
			{
				using (var socket = new Socket(target.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
				{
					if (!socket.ConnectAsync(new IPEndPoint(target, 7)).Wait(1000)) return -1;
				}
				return (int)watch.ElapsedMilliseconds;
			}
			catch (AggregateException e) when (e.InnerException is SocketException && ((SocketException)e.InnerException).SocketErrorCode == SocketError.ConnectionRefused)
			{
				return (int)watch.ElapsedMilliseconds;
			}
			catch (Exception) { return -1; }
		}
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public static class Handheld
	{
		/// <summary>No screen to play on: the movie is logged and counts as played to its end, so the call returns at once.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("[Movie] played \"" + path + "\" (" + controlMode + ", " + scalingMode + ")");
			return true;
		}
	}

	public static class SystemInfo
	{
		static string deviceId;

		/// <summary>Stable for this machine: a SHA-1 hash of its name.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (deviceId == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
					deviceId = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return deviceId;
			}
		}
	}
}
