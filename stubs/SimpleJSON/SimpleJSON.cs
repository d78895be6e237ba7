// Stand-in for the SimpleJSON library: a tree of JSON nodes; parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } set { } }
		public virtual JSONNode this[int index] { get { return null; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } set { } }

		public virtual void Add(string key, JSONNode item)
		{
		}

		public void Add(JSONNode item)
		{
			Add(null, item);
		}

		// Stores a number or boolean written as JSON text.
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

		public bool AsBool
		{
			get { bool v; return bool.TryParse(Value, out v) ? v : AsInt != 0; }
			set { SetRaw(value ? "true" : "false"); }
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

		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}
	}

	public class JSONClass : JSONNode
	{
		Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get { JSONNode n; return items.TryGetValue(key, out n) ? n : new JSONLazy(this, key); }
			set { items[key] = value; }
		}

		public override int Count { get { return items.Count; } }

		public override void Add(string key, JSONNode item)
		{
			items[key ?? ""] = item;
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
			get { return index >= 0 && index < items.Count ? items[index] : new JSONLazy(this, null); }
			set
			{
				if (index >= 0 && index < items.Count)
				{
					items[index] = value;
				}
				else
				{
					items.Add(value);
				}
			}
		}

		public override int Count { get { return items.Count; } }

		public override void Add(string key, JSONNode item)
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

		public JSONData(int value)
		{
			AsInt = value;
		}

		public JSONData(float value)
		{
			AsFloat = value;
		}

		public JSONData(bool value)
		{
			AsBool = value;
		}

		public override string Value
		{
			get { return value; }
			set { this.value = value; raw = false; }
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

	// A missing key or index: reads as null, and writing to it creates it in its parent.
	class JSONLazy : JSONNode
	{
		JSONNode parent;
		string key;

		public JSONLazy(JSONNode parent, string key)
		{
			this.parent = parent;
			this.key = key;
		}

		void Set(JSONNode node)
		{
			if (key == null)
			{
				parent.Add(node);
			}
			else
			{
				parent[key] = node;
			}
		}

		public override JSONNode this[string k]
		{
			get { return new JSONLazy(this, k); }
			set { Add(k, value); }
		}

		public override JSONNode this[int index]
		{
			get { return new JSONLazy(this, null); }
			set { Add(value); }
		}

		public override void Add(string k, JSONNode item)
		{
			JSONNode n = k == null ? new JSONArray() : new JSONClass();
			n.Add(k, item);
			Set(n);
		}

		public override string Value
		{
			get { return ""; }
			set { Set(new JSONData(value)); }
		}

		protected override void SetRaw(string raw)
		{
			Set(new JSONData(raw, true));
		}

		public override string ToString()
		{
			return "";
		}
	}
}
