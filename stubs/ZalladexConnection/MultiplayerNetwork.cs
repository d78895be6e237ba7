// Stand-in for the multiplayer game server's connection (ZalladexConnection): joining answers a room id, what
// the client sends is kept as JSON text in `sent` and printed as `sent: JSON`, and the events the host feeds in
// reach the registered receiver. The server's own game logic is not rebuilt.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using SimpleJSON;

namespace ZalladexConnection
{
	public class TcpFormPlain
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		Dictionary<string, object> fields = new Dictionary<string, object>();

		public void AddField(string key, string value)
		{
			fields[key] = value;
		}

		public void AddField(string key, int value)
		{
			fields[key] = value;
		}

		public override string ToString()
		{
			return JsonSerializer.Serialize(fields, options);
		}
	}

	public class MultiplayerNetwork
	{
		static MultiplayerNetwork single;
		static GenericCallback<JSONClass> receiver;
		public List<string> sent = new List<string>();
		int rooms;

		public static MultiplayerNetwork instance
		{
			get { return single ?? (single = new MultiplayerNetwork()); }
		}

		public static void RegisterEventReceiver(GenericCallback<JSONClass> callback)
		{
			receiver = callback;
		}

		// Host side: the server sends this event to the client
		public static void Feed(string json)
		{
			if (receiver != null)
				receiver(JSONNode.Parse(json) as JSONClass);
		}

		public void JoinCreateRoom(GenericCallback<int> callback, int mode)
		{
			TcpFormPlain form = new TcpFormPlain();
			form.AddField("evnt", "join");
			form.AddField("mode", mode);
			Query(form);
			callback(++rooms);
		}

		public void QuickMsg(string evnt, string msg)
		{
			TcpFormPlain form = new TcpFormPlain();
			form.AddField("evnt", evnt);
			form.AddField("msg", msg);
			Query(form);
		}

		public void Query(TcpFormPlain form)
		{
			string text = form.ToString();
			sent.Add(text);
			System.Console.WriteLine("sent: " + text);
		}

		public void Disconnect()
		{
			receiver = null;
		}
	}
}
