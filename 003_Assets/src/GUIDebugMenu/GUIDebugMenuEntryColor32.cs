/*
 * Counterpart of the Color entry for Color32. The value is read and cast to Color32, and each
 * channel is copied into a slider that runs from 0 to 255. Each channel is drawn as a label plus a
 * slider row. On a change, the sliders are truncated to bytes and the rebuilt Color32 goes to
 * OnChange. GetHeight reserves one row per channel.
 */
using System;
using UnityEngine;

public class GUIDebugMenuEntryColor32 : GUIDebugMenuEntry
{
	private enum ColorComponent
	{
		_alpha,
		_red,
		_green,
		_blue
	}

	/// <summary>
	/// Slider positions in 0..255, refilled from the current value on every OnGUI pass.
	/// </summary>
	private float[] mSlider;

	private GUIDebugMenuEntryColor32(GUIDebugMenuItemDefinition definition)
		: base(definition)
	{
		int num = Enum.GetValues(typeof(ColorComponent)).Length;
		mSlider = new float[num];
		for (int i = 0; i < num; i++)
		{
			mSlider[i] = 255f;
		}
	}

	public static GUIDebugMenuEntryColor32 Create(string label, GUIDebugMenu parentMenu, GUIDebugMenuEntrySubmenu parentItem, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent)
	{
		GUIDebugMenuItemDefinition definition = GUIDebugMenuItemDefinition.CreateForObject(label, parentMenu, parentItem, update, queryCurrent);
		return new GUIDebugMenuEntryColor32(definition);
	}

	public override bool OnGUI(float top, float left)
	{
		GUIDebugMenu parentMenu = GetParentMenu();
		float guiElementPadding = parentMenu.DisplaySettings.guiElementPadding;
		float guiElementPadding2 = parentMenu.DisplaySettings.guiElementPadding;
		float num = parentMenu.GetMenuWidth() - 2f * guiElementPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
		float num2 = parentMenu.GetDefaultElementHeight() - 2f * guiElementPadding2;
		Color32 color = (Color32)GetCurrentValue();
		bool result = false;
		Color backgroundColor = GUI.backgroundColor;
		// Color32 converts to Color, so the edited colour can serve as the GUI background.
		Color backgroundColor2 = (Color)color;
		GUI.backgroundColor = backgroundColor2;
		mSlider[1] = color.r;
		mSlider[2] = color.g;
		mSlider[3] = color.b;
		mSlider[0] = color.a;
		foreach (ColorComponent component in Enum.GetValues(typeof(ColorComponent)))
		{
			int value = (int)component;
			float height = num2 * 0.5f;
			float top2 = top + guiElementPadding2;
			float top3 = top2 + height;
			float height2 = height;
			string text = string.Empty;
			Color color2 = Color.black;
			switch (component)
			{
			case ColorComponent._alpha:
				// With no format specifier, the slider's float is printed as it is, so a drag to
				// 127.4 shows "127.4".
				text = "{0}.A= {1}";
				color2.a = mSlider[value];
				color2.r = (color2.g = (color2.b = 255f));
				break;
			case ColorComponent._red:
				text = "{0}.R= {1}";
				color2.r = mSlider[value];
				break;
			case ColorComponent._green:
				text = "{0}.G= {1}";
				color2.g = mSlider[value];
				break;
			case ColorComponent._blue:
				text = "{0}.B= {1}";
				color2.b = mSlider[value];
				break;
			}
			GUI.color = color2;
			GUI.Label(new Rect(left + guiElementPadding, top2, num, height), string.Format(text, GetLabel(), mSlider[value]));
			GUI.color = parentMenu.DisplaySettings.numericSliderColor;
			// The slider range matches the byte range of a Color32 channel.
			mSlider[value] = GUI.HorizontalSlider(new Rect(left + guiElementPadding, top3, num, height2), mSlider[value], 0f, 255f);
			result |= GUI.changed;
			top += parentMenu.DisplaySettings.guiElementHeight;
		}
		GUI.color = parentMenu.DisplaySettings.defaultColor;
		GUI.backgroundColor = backgroundColor;
		if (result)
		{
			// The byte cast truncates, so a slider at 127.9 stores 127. The maximum of 255 fits
			// exactly.
			Color32 value2 = new Color32((byte)mSlider[1], (byte)mSlider[2], (byte)mSlider[3], (byte)mSlider[0]);
			OnChange(value2);
		}
		return result;
	}

	public override float GetHeight()
	{
		GUIDebugMenu parentMenu = GetParentMenu();
		int num = Enum.GetValues(typeof(ColorComponent)).Length;
		// Four rows, or zero when there is no parent menu.
		return (null == parentMenu) ? 0f : ((float)num * parentMenu.DisplaySettings.guiElementHeight);
	}
}
