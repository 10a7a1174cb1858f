// Stand-in for Daikon Forge dfGUI (event delegates and args, enums, dfList, the Signal extension, dfScriptLite): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs args);
public delegate void DragEventHandler(dfControl control, dfDragEventArgs args);
public delegate void FocusEventHandler(dfControl control, dfFocusEventArgs args);
public delegate void ChildControlEventHandler(dfControl container, dfControl child);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);
public delegate void ValueChangedEventHandler<T>(object sender, T value);

public class dfControlEventArgs
{
	public dfControl Source { get; private set; }
	public bool Used { get; private set; }
	public dfControlEventArgs(dfControl source) { Source = source; }
	public void Use() { Used = true; }
}

public class dfMouseEventArgs : dfControlEventArgs
{
	public Vector2 Position;
	public Vector2 MoveDelta;

	/// <summary>
	/// In this stub the position is always the centre of the source control and MoveDelta stays
	/// zero, where dfGUI fills in the real pointer position and movement.
	/// </summary>
	public dfMouseEventArgs(dfControl source) : base(source)
	{
		Vector3 p = source.GetAbsolutePosition();
		Position = new Vector2(p.x + source.Width / 2f, p.y + source.Height / 2f);
	}
}

public class dfTouchEventArgs : dfMouseEventArgs
{
	public dfTouchEventArgs(dfControl source) : base(source) { }
}

public class dfDragEventArgs : dfControlEventArgs
{
	public dfDragEventArgs(dfControl source) : base(source) { }
}

public class dfFocusEventArgs : dfControlEventArgs
{
	public dfFocusEventArgs(dfControl source) : base(source) { }
}

/// <summary>
/// Only two of dfGUI's nine pivot points are defined here; the values match dfGUI's, where
/// MiddleCenter is 4.
/// </summary>
public enum dfPivotPoint
{
	TopLeft = 0, MiddleCenter = 4
}

public enum dfEasingType
{
	Linear, SineEaseOut
}

public class dfList<T> : List<T>
{
	public dfList() { }
	public dfList(IEnumerable<T> items) : base(items) { }
}

public static class dfMessages
{
	// Calls the method named message on every MonoBehaviour of target that takes a leading part of args;
	// a control's own subscribers are not called twice.
	public static void Send(GameObject target, string message, dfControl source, object[] args)
	{
		if (target == null) return;
		foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
		{
			if (mb == null || mb == source) continue;
			MethodInfo m = Handler(mb.GetType(), message, args);
			if (m == null || (source != null && source.IsSubscribed(mb, m))) continue;
			try { m.Invoke(mb, args.Take(m.GetParameters().Length).ToArray()); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}
	}

	// generic: a method of one type parameter is made for the type of the first argument (an event binding's target, CampMgr.ViewTooltip<T>).
	internal static MethodInfo Handler(Type type, string name, object[] args, bool generic = false)
	{
		MethodInfo best = null;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo d in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (d.Name != name || (d.IsGenericMethodDefinition && (!generic || d.GetGenericArguments().Length != 1 || args.Length == 0 || args[0] == null))) continue;
				MethodInfo m = d.IsGenericMethodDefinition ? d.MakeGenericMethod(args[0].GetType()) : d;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length > args.Length) continue;
				bool fits = true;
				for (int i = 0; i < ps.Length; i++)
					fits &= args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (fits && (best == null || ps.Length > best.GetParameters().Length)) best = m;
			}
		return best;
	}
}

public static class dfExtensions
{
	public static void Signal(this GameObject target, string message, params object[] args)
	{
		dfMessages.Send(target, message, null, args);
	}

	public static Vector2 Scale(this Vector2 v, float x, float y)
	{
		return new Vector2(v.x * x, v.y * y);
	}
}

namespace dfScriptLite
{
	public static class dfScriptLiteInfo { }
}
