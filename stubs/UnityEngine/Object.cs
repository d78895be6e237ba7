// Stand-in for the Unity engine: scene objects, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Object, this stub does not overload == or !=, so comparing a destroyed object
	/// with null is a plain reference check and gives false rather than true.
	/// </summary>
	public class Object
	{
		string objName;

		public virtual string name { get { return objName; } set { objName = value; } }

		// Clones a GameObject's hierarchy
		public static Object Instantiate(Object original)
		{
			// The cast means only a GameObject can be cloned here, and any other Object throws
			// InvalidCastException. Unity's Instantiate also clones single components and assets.
			GameObject go = (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(go, null, map);
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component c && !(c is Transform))
					CopyFields(c, (Component)p.Value, map);
			copy.transform.localPosition = go.transform.position;
			EngineHost.roots.Add(copy);
			copy.Refresh();
			return copy;
		}

		static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, false);
			g.activeSelf = src.activeSelf;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localScale = src.transform.localScale;
			g.transform.Link(parent);
			for (int i = 1; i < src.components.Count; i++)
			{
				Component c = (Component)Activator.CreateInstance(src.components[i].GetType(), true);
				g.Attach(c);
				map[src.components[i]] = c;
			}
			foreach (Transform t in src.transform.children)
				Clone(t.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b)
				((Behaviour)dst).on = b.on;
			foreach (FieldInfo f in src.info.fields)
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o)
				return map.TryGetValue(o, out Object c) ? c : o;
			if (v is Array a)
			{
				Array r = (Array)a.Clone();
				for (int i = 0; i < r.Length; i++)
					r.SetValue(CopyValue(a.GetValue(i), map), i);
				return r;
			}
			if (v is IList l)
			{
				IList r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l)
					r.Add(CopyValue(e, map));
				return r;
			}
			return v;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool asset;

		public Transform transform { get; private set; }
		public bool activeSelf { get; internal set; }

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform();
			Attach(transform);
			if (inScene)
				EngineHost.roots.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelf)
				return;
			activeSelf = value;
			Refresh();
		}

		// Brings the behaviours of this hierarchy in line with its activation
		internal void Refresh()
		{
			Walk(g =>
			{
				bool on = g.activeInHierarchy;
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour b)
					{
						b.Sync();
						if (!on && b is MonoBehaviour m)
							EngineHost.Stop(m);
					}
			});
		}

		internal void Walk(Action<GameObject> action)
		{
			action(this);
			foreach (Transform t in transform.children.ToArray())
				t.gameObject.Walk(action);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			c.info = EngineHost.Info.Of(c.GetType());
			components.Add(c);
			if (c is MonoBehaviour m)
				EngineHost.behaviours.Add(m);
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if (c is Behaviour b)
				b.Sync();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t)
					found.Add(t);
			return found.ToArray();
		}

		/// <summary>
		/// Unlike Unity's GetComponentInChildren, which by default skips inactive objects, this
		/// search also returns components found on inactive objects.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			T c = GetComponent<T>();
			if (c != null)
				return c;
			foreach (Transform t in transform.children)
			{
				c = t.gameObject.GetComponentInChildren<T>();
				if (c != null)
					return c;
			}
			return default;
		}

		// Calls the method of that name (private too) on every component of an active object
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in components.ToArray())
				EngineHost.Call(EngineHost.Find(c.GetType(), methodName), c, value);
		}
	}

	public class Component : Object
	{
		internal EngineHost.Info info;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return gameObject.GetComponent<Collider>(); } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		Transform up;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// The world position is the sum of the local positions up the parent chain, so a
			// parent's localScale has no effect here, unlike Unity, where the parent's scale and
			// rotation also apply.
			get { return up == null ? localPosition : up.position + localPosition; }
			set { localPosition = up == null ? value : value - up.position; }
		}

		// Re-parenting keeps the world position
		public Transform parent
		{
			get { return up; }
			set
			{
				if (value == up)
					return;
				bool was = gameObject.activeInHierarchy;
				Vector3 world = position;
				Unlink();
				Link(value);
				if (value == null)
					EngineHost.roots.Add(gameObject);
				position = world;
				if (was != gameObject.activeInHierarchy)
					gameObject.Refresh();
			}
		}

		internal void Link(Transform p)
		{
			up = p;
			if (p != null)
				p.children.Add(this);
		}

		internal void Unlink()
		{
			if (up != null)
				up.children.Remove(this);
			else
				EngineHost.roots.Remove(gameObject);
			up = null;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}
	}

	public class Behaviour : Component
	{
		internal bool on = true, awoken, live, startCalled, destroyed;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value)
					return;
				on = value;
				Sync();
			}
		}

		// Awake on first activation, OnEnable/OnDisable when enabled-and-active changes
		internal void Sync()
		{
			if (destroyed)
				return;
			if (!awoken && gameObject.activeInHierarchy)
			{
				awoken = true;
				EngineHost.Call(info.awake, this);
			}
			bool want = on && gameObject.activeInHierarchy;
			if (want == live)
				return;
			live = want;
			EngineHost.Call(want ? info.onEnable : info.onDisable, this);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine to its first yield now, then once a frame as it asks
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (destroyed || !gameObject.activeInHierarchy)
			{
				Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EngineHost.coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.Invocation(this, methodName, EngineHost.clock + time));
		}
	}

	public class Collider : Behaviour
	{
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
	}
}
