// Stand-in for Daikon Forge dfGUI (dfControl, the control tree, its events and the host's press/type entry points): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class dfControl : MonoBehaviour
{
	[SerializeField] protected bool isVisible = true;
	[SerializeField] protected bool isEnabled = true;
	[SerializeField] protected bool isInteractive = true;
	[SerializeField] protected Vector2 size;
	[SerializeField] protected dfPivotPoint pivot = dfPivotPoint.TopLeft;
	[SerializeField] protected int zindex = -1;
	[SerializeField] protected Color32 color = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 backgroundColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected string backgroundSprite;
	[SerializeField] protected float opacity = 1f;
	[SerializeField] protected string tooltip;
	bool detached;

	public event MouseEventHandler Click;
	public event MouseEventHandler MouseDown;
	public event MouseEventHandler MouseUp;
	public event MouseEventHandler MouseMove;
	public event MouseEventHandler MouseEnd;
	public event MouseEventHandler MouseEnter;
	public event MouseEventHandler MouseLeave;
	public event DragEventHandler DragStart;
	public event FocusEventHandler EnterFocus;
	public event FocusEventHandler LeaveFocus;
	public event ChildControlEventHandler ControlAdded;
	public event ChildControlEventHandler ControlRemoved;
	public event PropertyChangedEventHandler<bool> IsVisibleChanged;
	public event PropertyChangedEventHandler<bool> ControlShown;
	public event PropertyChangedEventHandler<bool> ControlHidden;

	public dfControl Parent
	{
		get { return transform.parent == null ? null : transform.parent.GetComponent<dfControl>(); }
	}

	public bool IsVisible
	{
		get { return isVisible && (Parent == null || Parent.IsVisible); }
		set
		{
			if (isVisible == value) return;
			var before = Subtree().Select(c => new KeyValuePair<dfControl, bool>(c, c.IsVisible)).ToList();
			isVisible = value;
			foreach (var pair in before)
			{
				bool now = pair.Key.IsVisible;
				if (now == pair.Value) continue;
				pair.Key.RaiseVisibility(now);
			}
		}
	}

	void RaiseVisibility(bool now)
	{
		if (IsVisibleChanged != null) IsVisibleChanged(this, now);
		Notify("OnIsVisibleChanged", this, now);
		var shownOrHidden = now ? ControlShown : ControlHidden;
		if (shownOrHidden != null) shownOrHidden(this, now);
		Notify(now ? "OnControlShown" : "OnControlHidden", this, now);
	}

	public bool IsEnabled
	{
		get { return isEnabled && (Parent == null || Parent.IsEnabled); }
		// Only stores the flag; dfGUI also raises IsEnabledChanged when it changes.
		set { isEnabled = value; }
	}

	public bool IsInteractive { get { return isInteractive; } set { isInteractive = value; } }

	/// <summary>
	/// These setters only store the size; dfGUI's also invalidate the control and raise
	/// SizeChanged.
	/// </summary>
	public Vector2 Size { get { return size; } set { size = value; } }
	public float Width { get { return size.x; } set { size.x = value; } }
	public float Height { get { return size.y; } set { size.y = value; } }

	public Vector3 RelativePosition
	{
		// Pixels map one to one onto the transform here, with only y flipped; dfGUI scales by the
		// GUI manager's pixel-to-unit ratio.
		get { Vector3 p = transform.localPosition; return new Vector3(p.x, -p.y, p.z); }
		set { transform.localPosition = new Vector3(value.x, -value.y, value.z); }
	}

	public Vector3 GetAbsolutePosition()
	{
		Vector3 p = RelativePosition;
		for (dfControl c = Parent; c != null; c = c.Parent) p += c.RelativePosition;
		return p;
	}

	public Bounds GetBounds()
	{
		Vector3 p = GetAbsolutePosition();
		return new Bounds(new Vector3(p.x + size.x / 2f, p.y + size.y / 2f, p.z), new Vector3(size.x, size.y, 0f));
	}

	public dfPivotPoint Pivot { get { return pivot; } set { pivot = value; } }
	public Color32 Color { get { return color; } set { color = value; } }
	public Color32 BackgroundColor { get { return backgroundColor; } set { backgroundColor = value; } }
	public string BackgroundSprite { get { return backgroundSprite; } set { backgroundSprite = value; } }
	public float Opacity { get { return opacity; } set { opacity = Mathf.Clamp01(value); } }
	public string Tooltip { get { return tooltip; } set { tooltip = value; } }

	public int ZOrder
	{
		get
		{
			if (zindex >= 0 || transform.parent == null) return Mathf.Max(zindex, 0);
			int i = 0;
			foreach (Transform t in transform.parent)
			{
				if (t == transform) return i;
				if (t.GetComponent<dfControl>() != null) i++;
			}
			return i;
		}
		set { zindex = value; }
	}

	public void BringToFront()
	{
		if (Parent != null) ZOrder = Parent.Controls.Max(c => c.ZOrder) + 1;
	}

	public dfList<dfControl> Controls
	{
		get
		{
			// Rebuilt from child transforms and sorted by ZOrder on every read, ties kept in
			// transform order, so editing the returned list changes nothing; dfGUI keeps one
			// stored list that it updates on add and remove.
			var list = new List<dfControl>();
			foreach (Transform t in transform)
			{
				var c = t.GetComponent<dfControl>();
				if (c != null) list.Add(c);
			}
			return new dfList<dfControl>(list.Select((c, i) => new { c, i }).OrderBy(x => x.c.ZOrder).ThenBy(x => x.i).Select(x => x.c));
		}
	}

	public dfGUIManager GetManager()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			var m = t.GetComponent<dfGUIManager>();
			if (m != null) return m;
		}
		var any = FindObjectOfType<dfGUIManager>();
		return any != null ? any : new GameObject("GUI Manager").AddComponent<dfGUIManager>();
	}

	public dfGUIManager GUIManager { get { return GetManager(); } }

	public dfControl AddPrefab(GameObject prefab)
	{
		var go = (GameObject)Instantiate(prefab);
		go.name = prefab.name;
		var child = go.GetComponent<dfControl>();
		Adopt(go.transform, child);
		return child;
	}

	public T AddControl<T>() where T : dfControl
	{
		var go = new GameObject(typeof(T).Name);
		Adopt(go.transform, null);
		var child = go.AddComponent<T>();
		OnChildAdded(child);
		return child;
	}

	void Adopt(Transform t, dfControl child)
	{
		int z = Controls.Count;
		t.parent = transform;
		if (child == null) return;
		child.detached = false;
		child.zindex = z;
		OnChildAdded(child);
	}

	void OnChildAdded(dfControl child)
	{
		if (ControlAdded != null) ControlAdded(this, child);
		Notify("OnControlAdded", this, child);
	}

	public void RemoveControl(dfControl child)
	{
		if (child == null || child.transform.parent != transform) return;
		child.transform.parent = null;
		child.detached = true;
		if (ControlRemoved != null) ControlRemoved(this, child);
		Notify("OnControlRemoved", this, child);
	}

	public T Find<T>(string name) where T : dfControl
	{
		foreach (dfControl c in Subtree())
			if (c != this && c.name == name && c is T) return (T)c;
		return null;
	}

	IEnumerable<dfControl> Subtree()
	{
		yield return this;
		foreach (dfControl c in Controls)
			foreach (dfControl d in c.Subtree()) yield return d;
	}

	// Raising events: the subscribed delegates, then the same-named message to the control's GameObject;
	// mouse events bubble up the control tree until the args are used.

	internal void RaiseMouse(string name, dfMouseEventArgs args)
	{
		bool bubble = name != "MouseEnter" && name != "MouseLeave";
		for (dfControl c = this; c != null && !args.Used; c = bubble ? c.Parent : null)
		{
			MouseEventHandler h = c.MouseHandler(name);
			if (h != null) h(c, args);
			c.Notify("On" + name, c, args);
		}
	}

	MouseEventHandler MouseHandler(string name)
	{
		switch (name)
		{
			case "Click": return Click;
			case "MouseDown": return MouseDown;
			case "MouseUp": return MouseUp;
			case "MouseEnd": return MouseEnd;
			case "MouseEnter": return MouseEnter;
			case "MouseLeave": return MouseLeave;
			default: return MouseMove;
		}
	}

	protected void RaiseFocus(bool enter)
	{
		var args = new dfFocusEventArgs(this);
		FocusEventHandler h = enter ? EnterFocus : LeaveFocus;
		if (h != null) h(this, args);
		Notify(enter ? "OnEnterFocus" : "OnLeaveFocus", this, args);
	}

	// Sends the message to the MonoBehaviours of this GameObject, skipping methods that are already subscribed to one of this control's events.
	protected void Notify(string message, params object[] args)
	{
		dfMessages.Send(gameObject, message, this, args);
	}

	internal bool IsSubscribed(object target, MethodInfo method)
	{
		for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				var d = f.GetValue(this) as Delegate;
				if (d == null) continue;
				foreach (Delegate x in d.GetInvocationList())
					if (x.Target == target && x.Method == method) return true;
			}
		return false;
	}

	// Host-facing API: what the player program calls when the user presses, types into or sets a control.

	public bool CanUse { get { return this != null && gameObject.activeInHierarchy && IsVisible && IsEnabled && IsInteractive; } }

	static dfControl hovered;

	// The mouse moves over this control (and off the one it was over).
	public bool DoHover()
	{
		if (!CanUse) return false;
		if (hovered == this) return true;
		if (hovered != null) hovered.RaiseMouse("MouseLeave", new dfMouseEventArgs(hovered));
		hovered = this;
		RaiseMouse("MouseEnter", new dfMouseEventArgs(this));
		return true;
	}

	public bool DoClick()
	{
		if (!DoHover()) return false;
		hovered = null;
		var args = new dfMouseEventArgs(this);
		RaiseMouse("MouseDown", new dfMouseEventArgs(this));
		// Click comes before MouseUp here; dfGUI's input manager raises MouseUp first, then Click.
		RaiseMouse("Click", args);
		if (!args.Used) OnPressed();
		RaiseMouse("MouseUp", new dfMouseEventArgs(this));
		RaiseMouse("MouseEnd", new dfMouseEventArgs(this));
		RaiseMouse("MouseLeave", new dfMouseEventArgs(this));
		return true;
	}

	protected virtual void OnPressed()
	{
		var strip = Parent as dfTabstrip;
		if (strip != null) strip.SelectedIndex = strip.Controls.IndexOf(this);
	}

	bool held;

	// A plain control takes "X,Y": a finger held on it at X,Y from its centre (x right, y up); "0,0" lifts the finger.
	public virtual bool SetByUser(string value)
	{
		string[] xy = value.Split(',');
		float x, y;
		if (!CanUse || xy.Length != 2 || !float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
			|| !float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y)) return false;
		var args = new dfMouseEventArgs(this);
		if (x == 0f && y == 0f)
		{
			if (held) { held = false; RaiseMouse("MouseUp", args); RaiseMouse("MouseEnd", new dfMouseEventArgs(this)); }
			return true;
		}
		args.Position += new Vector2(x, -y);
		RaiseMouse(held ? "MouseMove" : "MouseDown", args);
		held = true;
		return true;
	}

	public virtual string ShownText { get { return null; } }

	public static List<dfControl> VisibleControls()
	{
		var list = new List<dfControl>();
		foreach (dfControl root in FindObjectsOfType<dfControl>())
			if (root.Parent == null && !root.detached) root.AddVisible(list);
		return list;
	}

	void AddVisible(List<dfControl> list)
	{
		if (!isVisible || !enabled || !gameObject.activeSelf) return;
		list.Add(this);
		foreach (dfControl c in Controls) c.AddVisible(list);
	}

	public static dfControl FindVisible(string name)
	{
		return VisibleControls().FirstOrDefault(c => c.name == name);
	}
}
