// Stand-in for Photon's client library (ExitGames.Client.Photon): the property table that rooms and
// players carry, and the traffic counters the debug page shows.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>A property table: reading a missing key gives null instead of throwing.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() {}

		public Hashtable(int capacity) : base(capacity) {}

		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}

		/// <summary>A copy of the table (what another client receives).</summary>
		public Hashtable Copy()
		{
			var copy = new Hashtable(Count);
			foreach (KeyValuePair<object, object> entry in this)
				copy[entry.Key] = entry.Value;
			return copy;
		}

		/// <summary>Sets each key of the given table here; a null value removes the key.</summary>
		public void Merge(Hashtable changes)
		{
			if (changes == null)
				return;
			foreach (KeyValuePair<object, object> entry in changes)
			{
				if (entry.Value == null)
					Remove(entry.Key);
				else
					this[entry.Key] = entry.Value;
			}
		}

		public override string ToString()
		{
			var parts = new List<string>();
			foreach (KeyValuePair<object, object> entry in this)
				parts.Add(entry.Key + "=" + entry.Value);
			return "{" + string.Join(", ", parts) + "}";
		}
	}

	/// <summary>Message counters of one client since the last reset.</summary>
	public class TrafficStatsGameLevel
	{
		public int TotalOutgoingMessageCount;
		public int TotalIncomingMessageCount;
		public int TotalMessageCount { get { return TotalOutgoingMessageCount + TotalIncomingMessageCount; } }
		public int LongestDeltaBetweenSending;
		public int LongestDeltaBetweenDispatching;
		public int LongestEventCallback;
		public byte LongestEventCallbackCode;
		public int LongestOpResponseCallback;
		public byte LongestOpResponseCallbackOpCode;
	}

	/// <summary>Package counters of one direction (no packages travel in this process).</summary>
	public class TrafficStats
	{
		public int TotalPacketCount;
		public int TotalCommandsInPackets;

		public override string ToString()
		{
			return string.Format("TotalPacketCount: {0} TotalCommandsInPackets: {1}", TotalPacketCount, TotalCommandsInPackets);
		}
	}
}
