// Stand-in for Daikon Forge dfGUI (tweens and animated values): written from the project's callers.
using System;
using System.Reflection;
using UnityEngine;

public class dfAnimatedFloat
{
	float startValue, endValue, length, startTime;

	public dfEasingType EasingType { get; set; }

	public dfAnimatedFloat(float start, float end, float length)
	{
		startValue = start;
		endValue = end;
		this.length = length;
		startTime = Time.time;
	}

	public float Value
	{
		get
		{
			float t = length <= 0f ? 1f : Mathf.Clamp01((Time.time - startTime) / length);
			return Mathf.Lerp(startValue, endValue, dfTweenEasing.Ease(EasingType, t));
		}
	}

	public static implicit operator float(dfAnimatedFloat value) { return value.Value; }
	public static implicit operator dfAnimatedFloat(float value) { return new dfAnimatedFloat(value, value, 0f); }
}

public static class dfTweenEasing
{
	public static float Ease(dfEasingType type, float t)
	{
		// Only SineEaseOut is shaped in this stub; every other easing type runs linearly, unlike
		// dfGUI, which gives each easing type its own curve.
		return type == dfEasingType.SineEaseOut ? Mathf.Sin(t * Mathf.PI / 2f) : t;
	}
}

// Runs Target's member from StartValue to EndValue over Length seconds of frames once played.
public abstract class dfTweenComponent<T> : MonoBehaviour
{
	public dfComponentMemberInfo Target;
	[SerializeField] protected T startValue;
	[SerializeField] protected T endValue;
	[SerializeField] protected float length = 1f;
	[SerializeField] protected bool autoRun;
	[SerializeField] protected dfEasingType easingType;
	float elapsed;
	bool playing;

	public T StartValue { get { return startValue; } set { startValue = value; } }
	public T EndValue { get { return endValue; } set { endValue = value; } }

	void Start()
	{
		if (autoRun) Play();
	}

	public void Play()
	{
		elapsed = 0f;
		playing = true;
		Apply(startValue);
		if (length <= 0f) Update();
	}

	public void Stop() { playing = false; }

	public void Reset()
	{
		playing = false;
		elapsed = 0f;
		Apply(startValue);
	}

	void Update()
	{
		if (!playing) return;
		elapsed += Time.deltaTime;
		if (elapsed < length)
		{
			Apply(Lerp(startValue, endValue, dfTweenEasing.Ease(easingType, elapsed / length)));
			return;
		}
		playing = false;
		Apply(endValue);
	}

	protected abstract T Lerp(T a, T b, float t);

	void Apply(T value)
	{
		if (Target == null || Target.Component == null || string.IsNullOrEmpty(Target.MemberName)) return;
		Type type = Target.Component.GetType();
		PropertyInfo p = type.GetProperty(Target.MemberName);
		if (p != null && p.CanWrite && p.PropertyType == typeof(T)) { p.SetValue(Target.Component, value, null); return; }
		FieldInfo f = type.GetField(Target.MemberName);
		if (f != null && f.FieldType == typeof(T)) f.SetValue(Target.Component, value);
	}
}

public class dfTweenFloat : dfTweenComponent<float>
{
	protected override float Lerp(float a, float b, float t) { return Mathf.Lerp(a, b, t); }
}

public class dfTweenVector2 : dfTweenComponent<Vector2>
{
	protected override Vector2 Lerp(Vector2 a, Vector2 b, float t) { return Vector2.Lerp(a, b, t); }
}

public class dfTweenVector3 : dfTweenComponent<Vector3>
{
	protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); }
}
