using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DarkTonic.MasterAudio;
using UnityEngine;

// What a person does with the screen: find an object by its PATH, touch it, read what is shown
public static class Screen
{
	// Active children in reading order (top to bottom, left to right), same names told apart by #1, #2...
	static List<KeyValuePair<string, GameObject>> Named(IEnumerable<GameObject> objects, bool sort)
	{
		List<GameObject> l = objects.Where(g => g.activeSelf).ToList();
		if (sort)
			l = l.OrderBy(g => -g.transform.localPosition.y).ThenBy(g => g.transform.localPosition.x).ToList();
		List<KeyValuePair<string, GameObject>> named = new List<KeyValuePair<string, GameObject>>();
		foreach (GameObject g in l)
		{
			List<GameObject> same = l.FindAll(o => o.name == g.name);
			named.Add(new KeyValuePair<string, GameObject>(same.Count > 1 ? g.name + "#" + (same.IndexOf(g) + 1) : g.name, g));
		}
		return named;
	}

	static List<GameObject> Children(GameObject go)
	{
		List<GameObject> l = new List<GameObject>();
		for (int i = 0; i < go.transform.childCount; i++)
			l.Add(go.transform.GetChild(i).gameObject);
		return l;
	}

	// The object at PATH (names joined by '/' from a root, as show prints them; inactive ones by name)
	public static GameObject Find(string path)
	{
		GameObject go = null;
		foreach (string part in path.Split('/'))
		{
			List<GameObject> kids = go == null ? EngineHost.roots.ToList() : Children(go);
			go = Named(kids, go != null).Find(p => p.Key == part).Value ?? kids.Find(g => g.name == part);
			if (go == null)
				return null;
		}
		return go;
	}

	// A touch as NGUI delivers it, after the frame's Start calls; then the frame runs
	public static bool Tap(string path)
	{
		GameObject go = Find(path);
		if (go == null || !go.activeInHierarchy || go.GetComponent<Collider>()?.enabled == false)
			return false;
		EngineHost.Step(0f);
		EngineHost.touchCount = 1;
		go.SendMessage("OnPress", true);
		go.SendMessage("OnPress", false);
		go.SendMessage("OnClick");
		EngineHost.Step(0.05f);
		EngineHost.touchCount = 0;
		return true;
	}

	// A component of the object answers OnClick or OnPress
	static bool Tappable(GameObject go)
	{
		const BindingFlags own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		foreach (Component c in go.GetComponents<Component>())
			for (System.Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				if (t.GetMethod("OnClick", own) != null || t.GetMethod("OnPress", own) != null)
					return true;
		return false;
	}

	static string Tint(Color c)
	{
		return c == Color.white ? "" : c == Color.grey ? "(grey)" : "(tinted)";
	}

	// Label text, sprite and texture names of the object's enabled widgets and renderers
	static List<string> Shows(GameObject go)
	{
		List<string> l = new List<string>();
		foreach (Behaviour b in go.GetComponents<Behaviour>())
		{
			string s = null;
			if (!b.enabled)
				continue;
			if (b is UILabel label && label.text != "")
				s = "\"" + label.text.Replace("\n", " / ") + "\"";
			else if (b is UISprite sprite)
				s = sprite.spriteName;
			else if (b is UI2DSprite sprite2D && sprite2D.sprite2D != null)
				s = sprite2D.sprite2D.name;
			else if (b is UITexture texture && texture.mainTexture != null)
				s = texture.mainTexture.name;
			else if (b is UIPopupList popup)
				s = popup.value + " [" + string.Join("|", popup.items) + "]";
			else if (b is SpriteRenderer r && r.sprite != null)
				s = r.sprite.name + Tint(r.color);
			if (!string.IsNullOrEmpty(s))
				l.Add(b is UIWidget w && !(b is UILabel) ? s + Tint(w.color) : s);
		}
		return l;
	}

	// One line per active object that shows something or takes a tap; leaf children are told on their parent's line
	static void Print(GameObject go, string path, StringBuilder sb)
	{
		List<string> parts = Shows(go);
		if (go.transform.localScale.x != 1f)
			parts.Insert(0, "x" + go.transform.localScale.x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		List<KeyValuePair<string, GameObject>> inner = new List<KeyValuePair<string, GameObject>>();
		foreach (KeyValuePair<string, GameObject> c in Named(Children(go), true))
		{
			if (c.Value.transform.childCount > 0 || Tappable(c.Value))
				inner.Add(c);
			else
				parts.AddRange(Shows(c.Value).Select(s => c.Key + "=" + s));
		}
		bool tap = Tappable(go);
		if (parts.Count > 0 || tap)
			sb.AppendLine(path + (tap ? " (tap)" : "") + (parts.Count > 0 ? ": " + string.Join("  ", parts) : ""));
		foreach (KeyValuePair<string, GameObject> c in inner)
			Print(c.Value, path + "/" + c.Key, sb);
	}

	// What the screen shows under PATH (everything, with the sound, when PATH is empty)
	public static string Show(string path)
	{
		StringBuilder sb = new StringBuilder();
		if (string.IsNullOrEmpty(path))
		{
			sb.AppendLine("sound: " + MasterAudio.lastSound + "  music: " + MasterAudio.playlist);
			foreach (KeyValuePair<string, GameObject> r in Named(EngineHost.roots.ToList(), false))
				Print(r.Value, r.Key, sb);
		}
		else
		{
			GameObject go = Find(path);
			if (go == null || !go.activeInHierarchy)
				return "not shown: " + path + "\n";
			Print(go, path, sb);
		}
		return sb.ToString();
	}
}
