/*
 * When enabled, replaces the control's Text with its localized name or contents string, prefixed
 * with markup and a space when markup is set, and then removes this component so it runs only
 * once. Text is read and written by reflection, so any dfControl type with a Text property works.
 */
using System;
using System.Reflection;
using UnityEngine;

public class Localizer : MonoBehaviour
{
	public enum LocalizeType
	{
		Name,
		Contents
	}

	public dfControl control;

	public LocalizeType localize_type;

	public string markup = string.Empty;

	private void OnEnable()
	{
		if (control == null)
		{
			control = GetComponent<dfControl>();
		}
		Type type = control.GetType();
		PropertyInfo property = type.GetProperty("Text");
		string text = property.GetValue(control, null).ToString();
		if (localize_type == LocalizeType.Name)
		{
			if (markup != string.Empty)
			{
				text = Util.AppendString(markup, ' ', Util.LocalizedNameString(text));
			}
			else
			{
				text = Util.LocalizedNameString(text);
			}
		}
		else if (localize_type == LocalizeType.Contents)
		{
			if (markup != string.Empty)
			{
				text = Util.AppendString(markup, ' ', Util.LocalizedContentsString(text));
			}
			else
			{
				text = Util.LocalizedContentsString(text);
			}
		}
		// Object.Destroy takes effect later in the frame, so the SetValue below still runs.
		UnityEngine.Object.Destroy(this);
		property.SetValue(control, text, null);
	}
}
