// Stand-in for Photon's server: the rooms that the Photon stand-in's clients of every process join,
// served over a WebSocket at /photon (the init JSON's "photon" address). Each message is a JSON
// object: the client's operations (create, join, random, leave, kick, name, pprops, rprops, flags,
// rpc, ser) and what the room's clients are sent back, in the order Photon's server would send it.
// Property and argument values stay as the clients encoded them (typed JSON); keys and values are
// compared by their JSON text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Reads each client's WebSocket messages, joining fragments until the end of a message, and
	/// runs each through Handle under one lock that all connections share, so the rooms table and
	/// each room's members, buffer and master change one operation at a time. Create, Join and
	/// JoinRandom either send the client a "failed" event or call Enter, which gives the client a
	/// Member with the room's next actor ID, sends it the whole room with its buffered RPCs, and
	/// tells the other members "pjoin". Leave runs on the leave op, on a kick by the master, and
	/// when the socket ends. It drops the member's buffered RPCs, removes an empty room or passes
	/// master to the lowest remaining ID, and sends "pleft". The other ops change names, properties
	/// or flags, or pass RPCs and serialized data on to the room's other members.
	/// </summary>
	class PhotonRooms
	{
		// Photon's error codes for the failed joins.
		const short GameIdAlreadyExists = 32766;
		const short GameFull = 32765;
		const short GameClosed = 32764;
		const short NoRandomMatchFound = 32760;
		const short GameDoesNotExist = 32758;

		class Client
		{
			public WebSocket Socket;
			public readonly object SendLock = new object();
			public Room Room;
			public Member Member;
		}

		class Member
		{
			public int ID;
			public Client Client;
			public string Name;
			public Properties Properties = new Properties();
		}

		class Room
		{
			public string Name;
			public byte MaxPlayers;
			public bool IsOpen;
			public bool IsVisible;
			public Properties Properties = new Properties();
			public readonly List<Member> Members = new List<Member>();
			public readonly List<JsonObject> Buffer = new List<JsonObject>();
			public int MasterID = -1;
			public int NextActorID = 1;

			public bool IsFull
			{
				get { return MaxPlayers > 0 && Members.Count >= MaxPlayers; }
			}

			public IEnumerable<Member> Others(Member member)
			{
				return Members.Where(m => m != member).ToList();
			}
		}

		/// <summary>A property table: key JSON text -> [key, value].</summary>
		class Properties : Dictionary<string, JsonArray>
		{
			/// <summary>Sets each pair; a null value removes the key.</summary>
			public void Merge(JsonNode pairs)
			{
				foreach (JsonNode pair in pairs == null ? new JsonArray() : pairs.AsArray())
				{
					string key = Text(pair[0]);
					if (pair[1] == null)
						Remove(key);
					else
						this[key] = (JsonArray)pair.DeepClone();
				}
			}

			public bool Has(JsonNode pair)
			{
				JsonArray own;
				return TryGetValue(Text(pair[0]), out own) && Text(own[1]) == Text(pair[1]);
			}

			public JsonArray ToJson()
			{
				return new JsonArray(Values.Select(pair => pair.DeepClone()).ToArray());
			}
		}

		readonly object gate = new object();
		readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

		static string Text(JsonNode node)
		{
			return node == null ? "null" : node.ToJsonString();
		}

		/// <summary>Serves one client's connection until it closes; the client then leaves its room.</summary>
		public void Serve(HttpListenerContext context)
		{
			WebSocket socket;
			try
			{
				socket = context.AcceptWebSocketAsync(null).GetAwaiter().GetResult().WebSocket;
			}
			catch (Exception e) when (e is WebSocketException || e is HttpListenerException)
			{
				return;
			}
			var client = new Client { Socket = socket };
			var buffer = new byte[64 * 1024];
			var message = new List<byte>();
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
					if (result.MessageType == WebSocketMessageType.Close)
						break;
					message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
					if (!result.EndOfMessage)
						continue;
					var op = (JsonObject)JsonNode.Parse(Encoding.UTF8.GetString(message.ToArray()));
					message.Clear();
					lock (gate)
						Handle(client, op);
				}
			}
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is HttpListenerException || e is OperationCanceledException)
			{
			}
			lock (gate)
				Leave(client);
			try
			{
				socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait(1000);
			}
			catch (Exception e) when (e is AggregateException || e is WebSocketException || e is ObjectDisposedException)
			{
			}
		}

		static void Send(Client client, JsonObject ev)
		{
			byte[] data = Encoding.UTF8.GetBytes(ev.ToJsonString());
			try
			{
				lock (client.SendLock)
					client.Socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
			}
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is OperationCanceledException)
			{
				// The client went away (a broken pipe cancels the send); its receive loop takes it out of its room.
			}
		}

		void Handle(Client client, JsonObject op)
		{
			Room room = client.Room;
			Member member = client.Member;
			switch ((string)op["op"])
			{
				case "create":
					Create(client, op);
					break;
				case "join":
					Join(client, op);
					break;
				case "random":
					JoinRandom(client, op);
					break;
				case "leave":
					Leave(client);
					break;
				case "kick":
					Member kicked = room == null || member.ID != room.MasterID ? null : room.Members.FirstOrDefault(m => m.ID == (int)op["id"]);
					if (kicked != null && kicked != member)
					{
						Leave(kicked.Client);
						Send(kicked.Client, new JsonObject { ["ev"] = "kicked" });
					}
					break;
				case "name":
				case "pprops":
					Member target = room == null ? null : room.Members.FirstOrDefault(m => m.ID == (int)op["id"]);
					if (target == null)
						break;
					if ((string)op["op"] == "name")
						target.Name = (string)op["name"];
					else
						target.Properties.Merge(op["props"]);
					var changed = new JsonObject { ["ev"] = (string)op["op"] == "name" ? "pname" : "pprops", ["id"] = target.ID };
					changed[(string)op["op"] == "name" ? "name" : "props"] = ((string)op["op"] == "name" ? op["name"] : op["props"]).DeepClone();
					ToOthers(room, member, changed);
					break;
				case "rprops":
					if (room == null)
						break;
					room.Properties.Merge(op["props"]);
					ToOthers(room, member, new JsonObject { ["ev"] = "rprops", ["props"] = op["props"].DeepClone() });
					break;
				case "flags":
					if (room == null)
						break;
					if (op["open"] != null)
						room.IsOpen = (bool)op["open"];
					if (op["visible"] != null)
						room.IsVisible = (bool)op["visible"];
					if (op["max"] != null)
						room.MaxPlayers = (byte)op["max"];
					ToOthers(room, member, new JsonObject { ["ev"] = "flags", ["open"] = op["open"]?.DeepClone(), ["visible"] = op["visible"]?.DeepClone(), ["max"] = op["max"]?.DeepClone() });
					break;
				case "rpc":
					Rpc(room, member, op);
					break;
				case "ser":
					if (room != null)
						ToOthers(room, member, new JsonObject { ["ev"] = "ser", ["view"] = (int)op["view"], ["data"] = op["data"].DeepClone(), ["sender"] = member.ID });
					break;
			}
		}

		static void ToOthers(Room room, Member member, JsonObject ev)
		{
			foreach (Member other in room.Others(member))
				Send(other.Client, (JsonObject)ev.DeepClone());
		}

		#region Rooms

		void Create(Client client, JsonObject op)
		{
			string name = (string)op["name"];
			if (string.IsNullOrEmpty(name))
				name = Guid.NewGuid().ToString();
			if (rooms.ContainsKey(name))
			{
				Fail(client, "OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with the specified id already exist.");
				return;
			}
			var room = new Room { Name = name, MaxPlayers = (byte)op["max"], IsOpen = (bool)op["open"], IsVisible = (bool)op["visible"] };
			room.Properties.Merge(op["props"]);
			rooms[name] = room;
			Enter(client, room, op, true);
		}

		void Join(Client client, JsonObject op)
		{
			Room room;
			string name = (string)op["name"];
			if (name == null || !rooms.TryGetValue(name, out room))
				Fail(client, "OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
			else if (!room.IsOpen)
				Fail(client, "OnPhotonJoinRoomFailed", GameClosed, "Game closed");
			else if (room.IsFull)
				Fail(client, "OnPhotonJoinRoomFailed", GameFull, "Game full");
			else
				Enter(client, room, op, false);
		}

		void JoinRandom(Client client, JsonObject op)
		{
			byte max = (byte)op["max"];
			JsonArray expected = op["expected"].AsArray();
			Room room = rooms.Values.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.IsFull && (max == 0 || r.MaxPlayers == max)
				&& expected.All(pair => r.Properties.Has(pair)));
			if (room == null)
				Fail(client, "OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found");
			else
				Enter(client, room, op, false);
		}

		static void Fail(Client client, string callback, short code, string message)
		{
			Send(client, new JsonObject { ["ev"] = "failed", ["callback"] = callback, ["code"] = code, ["msg"] = message });
		}

		void Enter(Client client, Room room, JsonObject op, bool created)
		{
			var member = new Member { ID = room.NextActorID++, Client = client, Name = (string)op["player"]["name"] };
			member.Properties.Merge(op["player"]["props"]);
			if (room.Members.Count == 0)
				room.MasterID = member.ID;
			room.Members.Add(member);
			client.Room = room;
			client.Member = member;
			var members = new JsonArray();
			foreach (Member m in room.Members)
				members.Add(new JsonObject { ["id"] = m.ID, ["name"] = m.Name, ["props"] = m.Properties.ToJson() });
			Send(client, new JsonObject
			{
				["ev"] = "joined", ["created"] = created, ["name"] = room.Name, ["max"] = room.MaxPlayers, ["open"] = room.IsOpen,
				["visible"] = room.IsVisible, ["props"] = room.Properties.ToJson(), ["members"] = members, ["master"] = room.MasterID,
				["local"] = member.ID, ["buffered"] = new JsonArray(room.Buffer.Select(rpc => rpc.DeepClone()).ToArray()),
			});
			ToOthers(room, member, new JsonObject { ["ev"] = "pjoin", ["id"] = member.ID, ["name"] = member.Name, ["props"] = member.Properties.ToJson() });
		}

		/// <summary>
		/// Takes the client's player out of its room: its buffered RPCs go, the player with the lowest
		/// ID becomes master if it was the master, and an empty room closes.
		/// </summary>
		void Leave(Client client)
		{
			Room room = client.Room;
			Member member = client.Member;
			client.Room = null;
			client.Member = null;
			if (room == null || !room.Members.Remove(member))
				return;
			room.Buffer.RemoveAll(rpc => (int)rpc["sender"] == member.ID);
			if (room.Members.Count == 0)
			{
				rooms.Remove(room.Name);
				return;
			}
			if (room.MasterID == member.ID)
				room.MasterID = room.Members.Min(m => m.ID);
			foreach (Member other in room.Members)
				Send(other.Client, new JsonObject { ["ev"] = "pleft", ["id"] = member.ID, ["master"] = room.MasterID });
		}

		#endregion

		/// <summary>
		/// Sends an RPC to one player (target), or to the others (and back to the sender when via the
		/// server); a buffered one is also kept for players who join later.
		/// </summary>
		static void Rpc(Room room, Member from, JsonObject op)
		{
			if (room == null)
				return;
			var rpc = new JsonObject { ["ev"] = "rpc", ["view"] = (int)op["view"], ["method"] = (string)op["method"], ["args"] = op["args"].DeepClone(), ["sender"] = from.ID };
			if ((bool)op["buffered"])
				room.Buffer.Add(rpc);
			int target = (int)op["target"];
			bool viaServer = (bool)op["via"];
			foreach (Member member in room.Members.ToList())
			{
				if (target > 0 ? member.ID != target : (member == from && !viaServer))
					continue;
				Send(member.Client, (JsonObject)rpc.DeepClone());
			}
		}
	}
}
