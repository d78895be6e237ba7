// Stand-in for the Unity engine: its value types, assets and yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }

		/// <summary>
		/// The match here is exact, field by field. Unity's Color == compares approximately, with a
		/// small tolerance, so colours that differ only by float rounding are unequal in this stub
		/// but equal in Unity.
		/// </summary>
		public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }
		public override bool Equals(object o) { return o is Color c && c == this; }
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
	}

	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		internal TextAsset(string text)
		{
			this.text = text;
		}
	}

	// What StartCoroutine hands back; yielding it waits for the coroutine to finish
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done, stopped;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool ready
		{
			get
			{
				if (frame == EngineHost.frame)
					return false;
				if (wait is Coroutine c)
					return c.done;
				if (wait is WaitForSeconds)
					return EngineHost.clock >= until - 1e-5;
				return true;
			}
		}

		// Runs the routine to its next yield and notes what it waits for (never before the next frame)
		internal void Advance()
		{
			object y;
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					return;
				}
				y = routine.Current;
			}
			catch (Exception e)
			{
				done = true;
				Console.Error.WriteLine(e);
				return;
			}
			if (y is IEnumerator inner)
				y = owner.StartCoroutine(inner);
			else if (y is WaitForSeconds w)
				until = EngineHost.clock + w.seconds;
			wait = y;
			frame = EngineHost.frame;
		}
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
