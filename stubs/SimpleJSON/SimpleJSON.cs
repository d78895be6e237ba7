// Stand-in for the SimpleJSON library: a tree of JSON nodes; parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } }
		public virtual JSONNode this[int index] { get { return null; } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } }

		// Stores a number written as JSON text.
		protected virtual void SetRaw(string raw)
		{
		}

		public int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { SetRaw(value.ToString(CultureInfo.InvariantCulture)); }
		}

		public float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { SetRaw(value.ToString("R", CultureInfo.InvariantCulture)); }
		}

		public static JSONNode Parse(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return From(doc.RootElement);
			}
		}

		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						c.Add(p.Name, From(p.Value));
					}
					return c;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement i in e.EnumerateArray())
					{
						a.Add(From(i));
					}
					return a;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				default:
					return new JSONData(e.GetRawText(), true);
			}
		}

		static bool IsNull(object o)
		{
			return ReferenceEquals(o, null) || o is JSONLazy;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			return ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}
	}

	public class JSONClass : JSONNode
	{
		Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get { JSONNode n; return items.TryGetValue(key, out n) ? n : new JSONLazy(this, key); }
		}

		public override int Count { get { return items.Count; } }

		public void Add(string key, JSONNode item)
		{
			items[key] = item;
		}

		public override string ToString()
		{
			return "{" + string.Join(",", items.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value.ToString())) + "}";
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			// An out-of-range index gives a detached lazy node, so setting a number on it adds
			// nothing. SimpleJSON's lazy creator appends to the array.
			get { return index >= 0 && index < items.Count ? items[index] : new JSONLazy(null, null); }
		}

		public override int Count { get { return items.Count; } }

		public void Add(JSONNode item)
		{
			items.Add(item);
		}

		public override string ToString()
		{
			return "[" + string.Join(",", items) + "]";
		}
	}

	public class JSONData : JSONNode
	{
		string value;
		bool raw;

		public JSONData(string value, bool raw = false)
		{
			this.value = value;
			this.raw = raw;
		}

		public override string Value
		{
			get { return value; }
		}

		protected override void SetRaw(string raw)
		{
			value = raw;
			this.raw = true;
		}

		public override string ToString()
		{
			return raw ? value : JsonSerializer.Serialize(value);
		}
	}

	// A missing key or index: reads as null; setting a number on a missing key of an object creates it there.
	class JSONLazy : JSONNode
	{
		JSONClass parent;
		string key;

		public JSONLazy(JSONClass parent, string key)
		{
			this.parent = parent;
			this.key = key;
		}

		public override JSONNode this[string k]
		{
			// A key read off a missing node gives a detached lazy node, so setting a number two
			// levels below a missing key stores nothing. SimpleJSON chains its lazy creators, so
			// the whole path is made.
			get { return new JSONLazy(null, null); }
		}

		public override JSONNode this[int index]
		{
			get { return new JSONLazy(null, null); }
		}

		protected override void SetRaw(string raw)
		{
			if (parent != null)
			{
				parent.Add(key, new JSONData(raw, true));
			}
		}

		public override string ToString()
		{
			return "";
		}
	}
}
