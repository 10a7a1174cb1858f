/*
 * Debug-menu entry that edits a Color through four horizontal sliders, one per channel. Each OnGUI
 * pass reads the value with GetCurrentValue and copies its channels into mSlider. It then draws a
 * tinted label and a 0..1 slider for every channel. If any slider reported a change, it rebuilds a
 * Color from the sliders and hands it to OnChange. GetHeight reserves one guiElementHeight row per
 * channel, which matches how far OnGUI moves down after each slider.
 */
using System;
using UnityEngine;

public class GUIDebugMenuEntryColor : GUIDebugMenuEntry
{
    /// <summary>
    /// The enum values double as indices into mSlider. Alpha is 0, so the rows draw as A, R, G, B
    /// from top to bottom.
    /// </summary>
    private enum ColorComponent
    {
        _alpha = 0,
        _red = 1,
        _green = 2,
        _blue = 3
    }
    
    /// <summary>
    /// Slider positions in 0..1. They are refilled from the current colour at the start of every
    /// OnGUI, so they only carry values from the slider to the rebuilt colour.
    /// </summary>
    private float[] mSlider;
    
    private GUIDebugMenuEntryColor(GUIDebugMenuItemDefinition definition)
        : base(definition)
    {
        // The array size follows the enum member count, which is four.
        int num = Enum.GetValues(typeof(ColorComponent)).Length;
        this.mSlider = new float[num];
        for (int i = 0; i < num; i++)
        {
            this.mSlider[i] = 1f;
        }
    }
    
    
    public static GUIDebugMenuEntryColor Create(string label, GUIDebugMenu parentMenu, GUIDebugMenuEntrySubmenu parentItem, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent)
    {
        GUIDebugMenuItemDefinition definition = GUIDebugMenuItemDefinition.CreateForObject(label, parentMenu, parentItem, update, queryCurrent);
        return new GUIDebugMenuEntryColor(definition);
    }
    
    
    public override bool OnGUI(float top, float left)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        float guiElementPadding = parentMenu.DisplaySettings.guiElementPadding;
        float guiElementPadding2 = parentMenu.DisplaySettings.guiElementPadding;
        // Content width is the menu width minus padding on both sides, minus the room reserved for
        // a vertical scrollbar.
        float num = parentMenu.GetMenuWidth() - 2f * guiElementPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        // Row height minus vertical padding. Half of it goes to the label and half to the slider
        // below it.
        float num2 = parentMenu.GetDefaultElementHeight() - 2f * guiElementPadding2;
        Color color = (Color)this.GetCurrentValue();
        bool result = false;
        // Saves the GUI background colour so it can be restored after drawing with the edited
        // colour as the background.
        Color backgroundColor = GUI.backgroundColor;
        Color backgroundColor2 = color;
        GUI.backgroundColor = backgroundColor2;
        this.mSlider[1] = color.r;
        this.mSlider[2] = color.g;
        this.mSlider[3] = color.b;
        this.mSlider[0] = color.a;
        foreach (ColorComponent colorComponent in Enum.GetValues(typeof (ColorComponent)))
        {
            float height = num2 * 0.5f;
            float top2 = top + guiElementPadding2;
            float top3 = top2 + height;
            float height2 = height;
            string text = string.Empty;
            Color color2 = Color.black;
            int index = (int)colorComponent;
            switch (colorComponent)
            {
                case ColorComponent._alpha:
                    // F2 prints two decimals, so 0.5 shows as "0.50".
                    text = "{0}.A= {1:F2}";
                    color2.a = this.mSlider[index];
                    // The alpha label is white with the slider's alpha, so the text fades as alpha
                    // drops. The other labels start from opaque black with one channel raised; red
                    // at 0.8 gives (0.8, 0, 0, 1).
                    color2.r = (color2.g = (color2.b = 1f));
                    break;
                case ColorComponent._red:
                    text = "{0}.R= {1:F2}";
                    color2.r = this.mSlider[index];
                    break;
                case ColorComponent._green:
                    text = "{0}.G= {1:F2}";
                    color2.g = this.mSlider[index];
                    break;
                case ColorComponent._blue:
                    text = "{0}.B= {1:F2}";
                    color2.b = this.mSlider[index];
                    break;
                default:
                    break;
            }
            GUI.color = color2;
            GUI.Label(new Rect(left + guiElementPadding, top2, num, height), string.Format(text, this.GetLabel(), this.mSlider[index]));
            GUI.color = parentMenu.DisplaySettings.numericSliderColor;
            this.mSlider[index] = GUI.HorizontalSlider(new Rect(left + guiElementPadding, top3, num, height2), this.mSlider[index], 0f, 1f);
            // GUI.changed is Unity's flag for the current event. It is OR'd in, so a change on any
            // slider marks the whole entry as changed.
            result |= GUI.changed;
            top += parentMenu.DisplaySettings.guiElementHeight;
        }
        GUI.color = parentMenu.DisplaySettings.defaultColor;
        GUI.backgroundColor = backgroundColor;
        if (result)
        {
            // The Color constructor takes r, g, b, a, so the sliders are read in the order 1, 2,
            // 3, 0 to undo the enum layout.
            Color value = new Color(this.mSlider[1], this.mSlider[2], this.mSlider[3], this.mSlider[0]);
            this.OnChange(value);
        }
        return result;
    }
    
    
    public override float GetHeight()
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        int num = Enum.GetValues(typeof (ColorComponent)).Length;
        // Returns zero height without a parent menu. Otherwise it returns four rows of
        // guiElementHeight.
        return (null == parentMenu) ? 0f : ((float)num * parentMenu.DisplaySettings.guiElementHeight);
    }
}
