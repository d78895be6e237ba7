// Stand-in for the NGUI UI library: widgets keep what they show as plain state, nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
	public Color color = Color.white;

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	// Sizes a widget to its art; without a renderer there is no size to take.
	public void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;
}

public class UIScrollView : MonoBehaviour
{
	// Distance one unit of Scroll moves the content, along the scroll axis.
	public Vector2 step = new Vector2(250f, 0f);

	public void Scroll(float delta)
	{
		MoveRelative(new Vector3(-delta * step.x, -delta * step.y, 0f));
	}

	// Moves the content by offset; the panel's clip window moves the other way (on the same object).
	public void MoveRelative(Vector3 offset)
	{
		transform.localPosition += offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipOffset -= new Vector2(offset.x, offset.y);
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public OnCenterCallback onCenter;

	public void CenterOn(Transform target)
	{
		UIScrollView view = target.parent == null ? null : target.parent.GetComponent<UIScrollView>();
		UIPanel panel = view == null ? null : view.GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector3 p = target.localPosition;
			// Jumps there at once, where NGUI springs the panel over time.
			view.MoveRelative(new Vector3(panel.clipOffset.x - p.x, panel.clipOffset.y - p.y, 0f));
		}
		if (onCenter != null)
		{
			onCenter(target.gameObject);
		}
	}
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	/// <summary>
	/// A plain field here: setting it scrolls nothing. In NGUI the setter clamps the value to 0..1
	/// and updates the shown lines.
	/// </summary>
	public float scrollValue;
	List<string> paragraphs = new List<string>();

	public void Add(string text)
	{
		paragraphs.Add(text);
		textLabel.text = string.Join("\n", paragraphs);
	}

	public void Clear()
	{
		paragraphs.Clear();
		textLabel.text = "";
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;
	public bool isLocalized;
	public List<string> items = new List<string>();
	public List<Action> onChange = new List<Action>();
	string selection;

	public string value
	{
		get { return selection; }
		// Runs the callbacks on every set, even one that leaves the value unchanged; NGUI notifies
		// only when the selection changes.
		set
		{
			selection = value;
			UIPopupList old = current;
			current = this;
			foreach (Action a in onChange.ToArray())
			{
				a();
			}
			current = old;
		}
	}

	public void Clear()
	{
		items.Clear();
	}

	public void AddItem(string item)
	{
		items.Add(item);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}

	void OnClick()
	{
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}
}

public static class Localization
{
	public static string Get(string key)
	{
		return TextLocalization.Language.text(key);
	}
}
