// Engine stand-in: in-process networking (Network, NetworkView, RPCs, MasterServer) with one local
// peer. Nothing goes over a socket: RPCs for the local peer run at once, RPCs for remote peers are
// written to Network.sentLog, and driver hooks simulate remote players and a remote server.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }

	public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 21 }
	public enum NetworkConnectionError { NoError = 0 }

	public struct NetworkPlayer
	{
		internal int index;
		internal NetworkPlayer(int index) { this.index = index; }
		/// <summary>
		/// Gives the player's index as text in this stub; Unity gives a generated unique identifier
		/// string for the player.
		/// </summary>
		public string guid { get { return index.ToString(); } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		internal NetworkPlayer owner;
		public override string ToString() { return "ViewID " + id + " (owner " + owner + ")"; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
	}

	public sealed class HostData
	{
		public string gameType, gameName;
		public int connectedPlayers, playerLimit;
	}

	// A view with no allocated id is a scene view, owned by the server (player 0).
	public sealed class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public NetworkPlayer owner { get { return viewID.owner; } }
		public bool isMine { get { return owner == Network.player; } }

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer;
			bool remote = mode != RPCMode.Server || Network.isClient;
			if ((mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered) && (Network.isServer || Network.isClient))
				Network.buffered.Add(new Network.Buffered { view = this, sender = Network.player, name = name, args = args });
			if (remote && Network.remotes.Count > 0) Network.Send(name, mode.ToString(), args);
			if (local) Network.Run(this, Network.player, name, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target == Network.player) Network.Run(this, Network.player, name, args);
			else Network.Send(name, "player " + target, args);
		}
	}

	public static class Network
	{
		internal class Buffered { public NetworkView view; public NetworkPlayer sender; public string name; public object[] args; }

		internal static List<NetworkPlayer> remotes = new List<NetworkPlayer>();
		internal static List<Buffered> buffered = new List<Buffered>();
		static int nextPlayer = 1, nextViewID = 1;
		internal static int maxConnections, levelPrefix;
		static bool sendingEnabled = true;

		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		public static NetworkPlayer player { get; private set; }
		public static NetworkPlayer[] connections { get { return remotes.ToArray(); } }
		public static bool isMessageQueueRunning = true;

		// Stand-in extra: every RPC sent to remote peers, as "name -> target (args)".
		public static List<string> sentLog = new List<string>();

		/// <summary>
		/// The port and NAT arguments are ignored here; Unity opens the server on the given port
		/// and uses NAT punchthrough when asked.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			isServer = true;
			player = new NetworkPlayer(0);
			maxConnections = connections;
			SendToAll("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Always false in this stub; Unity checks whether the machine has a public address.
		/// </summary>
		public static bool HavePublicAddress() { return false; }

		public static void Disconnect() { EndSession(NetworkDisconnection.Disconnected); }

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (isClient) EndSession(NetworkDisconnection.Disconnected);
			else if (remotes.Remove(target)) SendToAll("OnPlayerDisconnected", target);
		}

		public static void RemoveRPCs(NetworkPlayer playerToRemove) { buffered.RemoveAll(b => b.sender == playerToRemove); }

		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy)
		{
			foreach (GameObject go in World.Objects())
			{
				var view = go.networkView;
				if (view != null && view.viewID.id != 0 && view.owner == playerToDestroy) Object.Destroy(go);
			}
		}

		public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }
		/// <summary>
		/// The group number is ignored here, so the call turns sending on or off for every group at
		/// once; Unity switches only the given group.
		/// </summary>
		public static void SetSendingEnabled(int group, bool enabled) { sendingEnabled = enabled; }

		public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = nextViewID++, owner = player }; }

		// Stand-in extras for the driver and tests.
		public static NetworkPlayer ConnectRemotePlayer()
		{
			var p = new NetworkPlayer(nextPlayer++);
			remotes.Add(p);
			foreach (Buffered b in buffered) Send(b.name, "player " + p, b.args);
			SendToAll("OnPlayerConnected", p);
			return p;
		}

		public static NetworkViewID AllocateRemoteViewID(NetworkPlayer owner) { return new NetworkViewID { id = nextViewID++, owner = owner }; }

		public static void DisconnectRemotePlayer(NetworkPlayer p)
		{
			if (isClient) EndSession(NetworkDisconnection.LostConnection);
			else if (remotes.Remove(p)) SendToAll("OnPlayerDisconnected", p);
		}

		public static void BecomeClient()
		{
			isClient = true;
			isServer = false;
			player = new NetworkPlayer(nextPlayer++);
			remotes.Clear();
			remotes.Add(new NetworkPlayer(0));
			SendToAll("OnConnectedToServer");
		}

		public static void DeliverRemoteRpc(NetworkView view, NetworkPlayer sender, string name, params object[] args) { Run(view, sender, name, args); }

		public static void Reset()
		{
			isServer = isClient = false;
			player = new NetworkPlayer(0);
			remotes.Clear(); buffered.Clear(); sentLog.Clear();
			nextPlayer = 1; nextViewID = 1; maxConnections = 0; levelPrefix = 0;
			sendingEnabled = isMessageQueueRunning = true;
			MasterServer.Reset();
		}

		static void EndSession(NetworkDisconnection reason)
		{
			if (!isServer && !isClient) return;
			isServer = isClient = false;
			player = new NetworkPlayer(0);
			remotes.Clear(); buffered.Clear();
			SendToAll("OnDisconnectedFromServer", reason);
		}

		internal static void Send(string name, string target, object[] args)
		{
			if (!sendingEnabled) return;
			var parts = new List<string>();
			foreach (object a in args ?? new object[0]) parts.Add(a == null ? "null" : a.ToString());
			sentLog.Add(name + " -> " + target + " (" + string.Join(", ", parts) + ")");
		}

		// Runs the [RPC] methods of that name on the view's object, with a trailing NetworkMessageInfo filled in.
		internal static void Run(NetworkView view, NetworkPlayer sender, string name, object[] args)
		{
			args = args ?? new object[0];
			bool found = false;
			foreach (Component c in view.gameObject.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null) continue;
				MethodInfo m = World.FindMethod(mb.GetType(), name);
				if (m == null || !m.IsDefined(typeof(RPC), true)) continue;
				found = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] callArgs = args;
				if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo))
				{
					callArgs = new object[ps.Length];
					Array.Copy(args, callArgs, args.Length);
					callArgs[args.Length] = new NetworkMessageInfo { sender = sender };
				}
				if (callArgs.Length != ps.Length)
					Debug.LogError("Sending RPC '" + name + "' failed because the number of supplied parameters (" + args.Length + ") doesn't match the rpc declaration (" + ps.Length + ")");
				else World.Call(mb, name, callArgs, false);
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + view.gameObject.name + "'");
		}

		static void SendToAll(string message, params object[] args)
		{
			foreach (GameObject go in World.Objects())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) World.Call((MonoBehaviour)c, message, args, false);
		}
	}

	public static class MasterServer
	{
		// Stand-in extra: the hosts the in-process master server knows; the driver may add remote ones,
		// which have no game type of their own and so are of whatever kind a request asks for.
		public static List<HostData> hosts = new List<HostData>();
		static HostData registered;
		static HostData[] received = new HostData[0];

		public static void RegisterHost(string gameTypeName, string gameName)
		{
			if (!Network.isServer) return;
			UnregisterHost();
			registered = new HostData { gameType = gameTypeName, gameName = gameName };
			hosts.Add(registered);
		}

		public static void UnregisterHost()
		{
			hosts.Remove(registered);
			registered = null;
		}

		/// <summary>
		/// The list is filled at once and can be polled right after this call; in Unity the request
		/// goes to the master server and the list arrives later, announced by a master server
		/// event.
		/// </summary>
		public static void RequestHostList(string gameTypeName)
		{
			if (registered != null) { registered.connectedPlayers = Network.remotes.Count + 1; registered.playerLimit = Network.maxConnections + 1; }
			received = hosts.FindAll(h => (h.gameType ?? gameTypeName) == gameTypeName).ToArray();
		}

		public static HostData[] PollHostList() { return received; }

		internal static void Reset() { hosts.Clear(); registered = null; received = new HostData[0]; }
	}
}
