// Stand-in for Daikon Forge dfGUI (GUI manager, follow object, event binding, fonts): written from the project's callers.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public class dfGUIManager : MonoBehaviour
{
	[SerializeField] protected Camera renderCamera;
	[SerializeField] protected int fixedWidth = 1280;
	[SerializeField] protected int fixedHeight = 720;

	public Camera RenderCamera { get { return renderCamera != null ? renderCamera : Camera.main; } set { renderCamera = value; } }
	public int FixedWidth { get { return fixedWidth; } set { fixedWidth = value; } }

	public Vector2 GetScreenSize() { return new Vector2(fixedWidth, fixedHeight); }

	// Nothing is drawn: screen and world points map onto the GUI as they are.
	public Vector2 ScreenToGui(Vector2 position) { return new Vector2(position.x, fixedHeight - position.y); }
	public Vector2 WorldPointToGUI(Vector3 position) { return ScreenToGui(position); }
}

/// <summary>
/// Empty in this stub: the fields are kept, but no control is moved to follow attach, as dfGUI's
/// follow object does each frame.
/// </summary>
public class dfFollowObject : MonoBehaviour
{
	public Camera mainCamera;
	public GameObject attach;
	public Vector3 offset;
}

public class dfFontBase : MonoBehaviour
{
}

public class dfDynamicFont : dfFontBase
{
}

[Serializable]
public class dfComponentMemberInfo
{
	public Component Component;
	public string MemberName;
}

// Calls DataTarget's method when DataSource's event is raised.
public class dfEventBinding : MonoBehaviour
{
	public dfComponentMemberInfo DataSource;
	public dfComponentMemberInfo DataTarget;

	EventInfo boundEvent;
	Delegate handler;

	void OnEnable() { Bind(); }
	void OnDisable() { Unbind(); }

	public void Bind()
	{
		if (handler != null || DataSource == null || DataTarget == null || DataSource.Component == null || DataTarget.Component == null) return;
		boundEvent = DataSource.Component.GetType().GetEvent(DataSource.MemberName);
		if (boundEvent == null)
		{
			Debug.LogError("dfEventBinding: no event " + DataSource.MemberName + " on " + DataSource.Component.GetType().Name);
			return;
		}
		Type type = boundEvent.EventHandlerType;
		ParameterExpression[] ps = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
		Expression call = Expression.Call(Expression.Constant(this), typeof(dfEventBinding).GetMethod("Fire", BindingFlags.Instance | BindingFlags.NonPublic),
			Expression.NewArrayInit(typeof(object), ps.Select(p => (Expression)Expression.Convert(p, typeof(object)))));
		handler = Expression.Lambda(type, call, ps).Compile();
		boundEvent.AddEventHandler(DataSource.Component, handler);
	}

	public void Unbind()
	{
		if (handler == null) return;
		if (DataSource != null && DataSource.Component != null) boundEvent.RemoveEventHandler(DataSource.Component, handler);
		handler = null;
		boundEvent = null;
	}

	void Fire(object[] args)
	{
		if (DataTarget.Component == null) return;
		MethodInfo m = dfMessages.Handler(DataTarget.Component.GetType(), DataTarget.MemberName, args, true);
		if (m == null)
		{
			Debug.LogError("dfEventBinding: no method " + DataTarget.MemberName + " on " + DataTarget.Component.GetType().Name);
			return;
		}
		try { m.Invoke(DataTarget.Component, args.Take(m.GetParameters().Length).ToArray()); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
	}
}
