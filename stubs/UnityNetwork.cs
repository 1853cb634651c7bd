// Stand-in for Unity networking: phones meet over loopback TCP, and calls arrive on the main thread in the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	public enum RPCMode { Server, Others }

	public enum NetworkConnectionError { NoError, ConnectionFailed }

	public class RPC : Attribute { }

	/// <summary>The server is player 0, so default(NetworkPlayer) is the server.</summary>
	public struct NetworkPlayer {
		public int index;
		public override int GetHashCode () { return index; }
	}

	public struct NetworkViewID {
		public int id;
		public static bool operator == (NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator != (NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals (object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode () { return id; }
	}

	public class NetworkView : Component {
		public NetworkViewID viewID;
		public NetworkPlayer owner;
		public bool enabled = true;

		/// <summary>Scene views are numbered in the scene's order, so both phones agree.</summary>
		public NetworkView () {
			if (Engine.loading)
				viewID.id = ++Engine.sceneViews;
		}

		public void RPC (string name, RPCMode mode, params object[] args) {
			Send (mode == RPCMode.Others || Network.isClient ? Network.links : new List<Link> (), name, args);
		}

		public void RPC (string name, NetworkPlayer target, params object[] args) {
			Send (Network.links.Where (l => l.player.index == target.index), name, args);
		}

		void Send (IEnumerable<Link> to, string name, object[] args) {
			foreach (Link link in to.ToArray ())
				link.Send (w => {
					w.Write ('R');
					w.Write (viewID.id);
					w.Write (name);
					w.Write (args.Length);
					foreach (object arg in args) {
						if (arg is int) {
							w.Write ('i');
							w.Write ((int)arg);
						} else if (arg is string) {
							w.Write ('s');
							w.Write ((string)arg);
						} else {
							// Any argument that is neither int nor string is cast to
							// NetworkViewID, so a float or Vector3, which Unity's RPCs accept,
							// throws here.
							w.Write ('v');
							w.Write (((NetworkViewID)arg).id);
						}
					}
				});
		}
	}

	/// <summary>One open connection to another phone, and the player at its far end.</summary>
	class Link {
		public TcpClient tcp;
		public BinaryWriter writer;
		public NetworkPlayer player;

		public Link (TcpClient tcp, int index) {
			this.tcp = tcp;
			tcp.NoDelay = true;
			writer = new BinaryWriter (tcp.GetStream ());
			player.index = index;
		}

		public void Send (Action<BinaryWriter> write) {
			write (writer);
			writer.Flush ();
		}
	}

	public static class Network {
		public static bool isServer, isClient, isMessageQueueRunning = true;
		public static NetworkPlayer player;
		internal static List<Link> links = new List<Link> ();
		internal static ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action> ();
		static TcpListener listener;
		static int made;

		/// <summary>
		/// The connection limit and useNat are ignored, so any number of clients is accepted,
		/// unlike Unity, which caps connections.
		/// </summary>
		public static NetworkConnectionError InitializeServer (int connections, int listenPort, bool useNat) {
			listener = new TcpListener (IPAddress.Loopback, listenPort);
			listener.Start ();
			isServer = true;
			player = new NetworkPlayer ();
			TcpListener mine = listener;
			new Thread (() => {
				try {
					for (int n = 1; ; n++) {
						Link link = new Link (mine.AcceptTcpClient (), n);
						link.Send (w => {
							w.Write ('P');
							w.Write (link.player.index);
						});
						inbox.Enqueue (() => {
							links.Add (link);
							Engine.Broadcast ("OnPlayerConnected", link.player);
						});
						Listen (link);
					}
				} catch (Exception) {
				}
			}) { IsBackground = true }.Start ();
			inbox.Enqueue (() => Engine.Broadcast ("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect (string IP, int remotePort) {
			try {
				Link link = new Link (new TcpClient (IP, remotePort), 0);
				links.Add (link);
				Listen (link);
				return NetworkConnectionError.NoError;
			} catch (SocketException) {
				inbox.Enqueue (() => Engine.Broadcast ("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.ConnectionFailed;
			}
		}

		/// <summary>
		/// No event is raised on this side, while Unity also sends OnDisconnectedFromServer to the
		/// side that disconnects.
		/// </summary>
		public static void Disconnect () {
			if (listener != null)
				listener.Stop ();
			listener = null;
			foreach (Link link in links)
				link.tcp.Close ();
			links.Clear ();
			isServer = isClient = false;
		}

		/// <summary>
		/// Does nothing: groups are not tracked, so sending is never turned off by group as it is
		/// in Unity.
		/// </summary>
		public static void SetSendingEnabled (int group, bool enabled) { }

		/// <summary>
		/// Does nothing, since no RPC is buffered here; in Unity, buffered RPCs are resent to later
		/// joiners.
		/// </summary>
		public static void RemoveRPCs (NetworkPlayer playerToRemove) { }

		public static void DestroyPlayerObjects (NetworkPlayer playerToDestroy) {
			foreach (NetworkView view in Object.FindObjectsOfType (typeof(NetworkView)))
				if (view.owner.index == playerToDestroy.index)
					Object.Destroy (view.gameObject);
		}

		/// <summary>Made here and, from its own prefab of the same name, on the other phones.</summary>
		public static Object Instantiate (Object prefab, Vector3 position, Quaternion rotation, int group) {
			// The instantiation reaches only phones already linked, whereas Unity buffers it so
			// that a later joiner gets it too; the group argument is ignored.
			int id = (player.index + 1) * 100000 + ++made;
			foreach (Link link in links)
				link.Send (w => {
					w.Write ('I');
					w.Write (prefab.name);
					w.Write (position.x);
					w.Write (position.y);
					w.Write (position.z);
					w.Write (id);
				});
			return Make ((GameObject)prefab, position, id, player);
		}

		static GameObject Make (GameObject prefab, Vector3 position, int id, NetworkPlayer owner) {
			NetworkView view = ((GameObject)Object.Instantiate (prefab, position, Quaternion.identity)).GetComponent<NetworkView> ();
			view.viewID.id = id;
			view.owner = owner;
			return view.gameObject;
		}

		/// <summary>Reads what the other phone sends and queues it for the frame loop.</summary>
		static void Listen (Link link) {
			BinaryReader reader = new BinaryReader (link.tcp.GetStream ());
			new Thread (() => {
				try {
					while (true) {
						char kind = reader.ReadChar ();
						if (kind == 'P') {
							int index = reader.ReadInt32 ();
							inbox.Enqueue (() => {
								player.index = index;
								isClient = true;
								Engine.Broadcast ("OnConnectedToServer");
							});
						} else if (kind == 'R') {
							int id = reader.ReadInt32 ();
							string name = reader.ReadString ();
							object[] args = new object[reader.ReadInt32 ()];
							for (int i = 0; i < args.Length; i++) {
								char type = reader.ReadChar ();
								if (type == 'i')
									args [i] = reader.ReadInt32 ();
								else if (type == 's')
									args [i] = reader.ReadString ();
								else
									args [i] = new NetworkViewID { id = reader.ReadInt32 () };
							}
							inbox.Enqueue (() => {
								foreach (NetworkView view in Object.FindObjectsOfType (typeof(NetworkView)))
									if (view.viewID.id == id)
										view.gameObject.SendMessage (name, args);
							});
						} else {
							string prefab = reader.ReadString ();
							Vector3 position = new Vector3 (reader.ReadSingle (), reader.ReadSingle (), reader.ReadSingle ());
							int id = reader.ReadInt32 ();
							inbox.Enqueue (() => Make (Engine.objects.First (go => go.name == prefab), position, id, link.player));
						}
					}
				} catch (Exception) {
					inbox.Enqueue (() => Lost (link));
				}
			}) { IsBackground = true }.Start ();
		}

		/// <summary>The other side went: the server hears OnPlayerDisconnected, a client OnDisconnectedFromServer.</summary>
		static void Lost (Link link) {
			if (!links.Remove (link))
				return;
			if (isServer) {
				Engine.Broadcast ("OnPlayerDisconnected", link.player);
			} else {
				isClient = false;
				Engine.Broadcast ("OnDisconnectedFromServer");
			}
		}
	}
}
