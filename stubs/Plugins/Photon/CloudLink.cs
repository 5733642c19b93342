// Stand-in for Photon's connection to its server: when the setting GAME_SERVER_URL names a server, a
// client's rooms are that server's (the game server stand-in serves them over a WebSocket at
// /photon, the photon address of its init JSON), so that clients of other processes meet in them.
// Operations go out as JSON messages; what the server sends back waits here until the client's
// frame takes it into its queue. Values travel typed (CloudLink.Encode), players as their IDs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

internal sealed class CloudLink
{
	readonly ClientWebSocket socket = new ClientWebSocket();
	readonly ConcurrentQueue<JsonObject> received = new ConcurrentQueue<JsonObject>();
	readonly object sendLock = new object();
	int awaited;

	/// <summary>Set from the server's "joined" until this client leaves, is kicked or disconnects.</summary>
	internal volatile bool InRoom;

	/// <summary>The scene view IDs this client gives out as master.</summary>
	internal int NextSceneViewID = 100;

	/// <summary>ws://host:port/photon of the server named by GAME_SERVER_URL; null without the setting.</summary>
	internal static Uri Address()
	{
		string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		Uri uri;
		if (string.IsNullOrEmpty(server) || !Uri.TryCreate(server, UriKind.Absolute, out uri))
			return null;
		return new Uri("ws://" + uri.Authority + "/photon");
	}

	/// <summary>Connects to the server; null when it cannot be reached.</summary>
	internal static CloudLink Open(Uri address)
	{
		var link = new CloudLink();
		try
		{
			link.socket.ConnectAsync(address, CancellationToken.None).Wait(5000);
		}
		catch (AggregateException e)
		{
			Debug.LogWarning("Photon server " + address + " not reached: " + e.InnerException.Message);
		}
		if (link.socket.State != WebSocketState.Open)
			return null;
		new Thread(link.Receive) { IsBackground = true, Name = "Photon link" }.Start();
		return link;
	}

	void Receive()
	{
		var buffer = new byte[64 * 1024];
		var message = new System.IO.MemoryStream();
		try
		{
			while (socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
				if (result.MessageType == WebSocketMessageType.Close)
					break;
				message.Write(buffer, 0, result.Count);
				if (!result.EndOfMessage)
					continue;
				var ev = (JsonObject)JsonNode.Parse(Encoding.UTF8.GetString(message.ToArray()));
				message.SetLength(0);
				string name = (string)ev["ev"];
				if (name == "joined")
					InRoom = true;
				else if (name == "kicked")
					InRoom = false;
				received.Enqueue(ev);
				if (name == "joined" || name == "failed")
					Answered();
			}
		}
		catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is OperationCanceledException)
		{
		}
		InRoom = false;
		while (Volatile.Read(ref awaited) > 0)
			Answered();
		received.Enqueue(new JsonObject { ["ev"] = "closed" });
	}

	/// <summary>Sends an operation; one that enters a room keeps the frames waiting (as network I/O) for the answer.</summary>
	internal void Send(JsonObject op, bool awaitsAnswer = false)
	{
		byte[] data = Encoding.UTF8.GetBytes(op.ToJsonString());
		if (awaitsAnswer)
		{
			Interlocked.Increment(ref awaited);
			EngineLoop.BeginIO();
		}
		try
		{
			lock (sendLock)
				socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
		}
		catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is InvalidOperationException)
		{
			Debug.LogWarning("Photon link: " + e.Message);
			if (awaitsAnswer)
				Answered();
		}
	}

	void Answered()
	{
		if (Interlocked.Decrement(ref awaited) >= 0)
			EngineLoop.EndIO();
		else
			Interlocked.Increment(ref awaited);
	}

	internal void Close()
	{
		InRoom = false;
		try
		{
			lock (sendLock)
				socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait(1000);
		}
		catch (Exception e) when (e is AggregateException || e is WebSocketException || e is ObjectDisposedException)
		{
		}
	}

	/// <summary>What the server sent since the last call, in order.</summary>
	internal IEnumerable<JsonObject> Take()
	{
		JsonObject ev;
		while (received.TryDequeue(out ev))
			yield return ev;
	}

	#region Values

	/// <summary>A value as it travels: {tag: value}, so that the receiver gets the same type back.</summary>
	internal static JsonNode Encode(object value)
	{
		if (value == null)
			return null;
		var player = value as PhotonPlayer;
		if (player != null)
			return Tagged("p", player.ID);
		var playerRef = value as LocalCloud.PlayerRef;
		if (playerRef != null)
			return Tagged("p", playerRef.ID);
		var table = value as Hashtable;
		if (table != null)
			return Tagged("t", EncodeTable(table));
		var array = value as Array;
		if (array != null)
		{
			var items = new JsonArray();
			foreach (object item in array)
				items.Add(Encode(item));
			return new JsonObject { ["a"] = items, ["e"] = TagOf(array.GetType().GetElementType()) };
		}
		if (value is bool) return Tagged("b", (bool)value);
		if (value is byte) return Tagged("y", (byte)value);
		if (value is short) return Tagged("h", (short)value);
		if (value is int) return Tagged("i", (int)value);
		if (value is long) return Tagged("l", (long)value);
		// Floats travel as their bits: exact, NaN included.
		if (value is float) return Tagged("f", BitConverter.SingleToInt32Bits((float)value));
		if (value is double) return Tagged("d", BitConverter.DoubleToInt64Bits((double)value));
		if (value is string) return Tagged("s", (string)value);
		if (value is Vector2) return Tagged("v2", Floats(((Vector2)value).x, ((Vector2)value).y));
		if (value is Vector3) return Tagged("v3", Floats(((Vector3)value).x, ((Vector3)value).y, ((Vector3)value).z));
		if (value is Quaternion) return Tagged("q", Floats(((Quaternion)value).x, ((Quaternion)value).y, ((Quaternion)value).z, ((Quaternion)value).w));
		throw new NotSupportedException("Photon cannot send a " + value.GetType().Name);
	}

	static readonly Dictionary<string, Type> ElementTypes = new Dictionary<string, Type>
	{
		{ "o", typeof(object) }, { "b", typeof(bool) }, { "y", typeof(byte) }, { "h", typeof(short) }, { "i", typeof(int) },
		{ "l", typeof(long) }, { "f", typeof(float) }, { "d", typeof(double) }, { "s", typeof(string) },
		{ "v2", typeof(Vector2) }, { "v3", typeof(Vector3) }, { "q", typeof(Quaternion) }, { "t", typeof(Hashtable) },
		{ "p", typeof(PhotonPlayer) },
	};

	static string TagOf(Type type)
	{
		return ElementTypes.FirstOrDefault(e => e.Value == type).Key ?? "o";
	}

	static JsonObject Tagged(string tag, JsonNode value)
	{
		return new JsonObject { [tag] = value };
	}

	static JsonArray Floats(params float[] values)
	{
		var array = new JsonArray();
		foreach (float value in values)
			array.Add(BitConverter.SingleToInt32Bits(value));
		return array;
	}

	static float[] Floats(JsonNode node)
	{
		return node.AsArray().Select(n => BitConverter.Int32BitsToSingle((int)n)).ToArray();
	}

	/// <summary>The value back; a player comes as a LocalCloud.PlayerRef, for the receiver to resolve.</summary>
	internal static object Decode(JsonNode node)
	{
		if (node == null)
			return null;
		JsonObject obj = node.AsObject();
		if (obj.ContainsKey("a"))
		{
			JsonArray items = obj["a"].AsArray();
			Type type = ElementTypes[(string)obj["e"]];
			Array array = Array.CreateInstance(type == typeof(PhotonPlayer) ? typeof(object) : type, items.Count);
			for (int i = 0; i < items.Count; i++)
				array.SetValue(Decode(items[i]), i);
			return array;
		}
		KeyValuePair<string, JsonNode> entry = obj.First();
		JsonNode v = entry.Value;
		switch (entry.Key)
		{
			case "p": return new LocalCloud.PlayerRef { ID = (int)v };
			case "t": return DecodeTable(v);
			case "b": return (bool)v;
			case "y": return (byte)v;
			case "h": return (short)v;
			case "i": return (int)v;
			case "l": return (long)v;
			case "f": return BitConverter.Int32BitsToSingle((int)v);
			case "d": return BitConverter.Int64BitsToDouble((long)v);
			case "s": return (string)v;
			case "v2": { float[] f = Floats(v); return new Vector2(f[0], f[1]); }
			case "v3": { float[] f = Floats(v); return new Vector3(f[0], f[1], f[2]); }
			case "q": { float[] f = Floats(v); return new Quaternion(f[0], f[1], f[2], f[3]); }
		}
		throw new NotSupportedException("Photon value " + entry.Key);
	}

	/// <summary>A property table as [key, value] pairs (a null value removes the key).</summary>
	internal static JsonArray EncodeTable(Hashtable table)
	{
		var pairs = new JsonArray();
		if (table != null)
			foreach (KeyValuePair<object, object> pair in table)
				pairs.Add(new JsonArray(Encode(pair.Key), Encode(pair.Value)));
		return pairs;
	}

	internal static Hashtable DecodeTable(JsonNode node)
	{
		var table = new Hashtable();
		if (node != null)
			foreach (JsonNode pair in node.AsArray())
				table[Decode(pair[0])] = Decode(pair[1]);
		return table;
	}

	internal static JsonArray EncodeArgs(object[] args)
	{
		var array = new JsonArray();
		foreach (object arg in args)
			array.Add(Encode(arg));
		return array;
	}

	internal static object[] DecodeArgs(JsonNode node)
	{
		return node.AsArray().Select(Decode).ToArray();
	}

	#endregion
}
