/*
 * Debug-menu entry that edits a Vector2, Vector3 or Vector4, with the type chosen by mDimensions.
 * Each OnGUI reads the current value and turns every component into a 0..1 slider position with
 * NormalizeNumericValue, using mMinimum and mMaximum. It draws a label and a slider per component.
 * After a change, it maps the sliders back with DenormalizeNumericValue and passes the rebuilt
 * vector to OnChange. GetHeight reserves one row per component, matching how far OnGUI moves down
 * after each slider.
 */
using System;
using UnityEngine;

public class GUIDebugMenuEntryVector : GUIDebugMenuEntry
{
    /// <summary>
    /// 2, 3 or 4 selects the vector type. Any other value skips both reading and writing the value.
    /// </summary>
    private int mDimensions;

    /// <summary>
    /// Slider positions, one per dimension.
    /// </summary>
    private float[] mSlider;

    /// <summary>
    /// Lower bound passed to the normalize and denormalize calls.
    /// </summary>
    private float mMinimum;

    /// <summary>
    /// Upper bound passed to the normalize and denormalize calls.
    /// </summary>
    private float mMaximum;

    private GUIDebugMenuEntryVector(GUIDebugMenuItemDefinition definition, int dimensions, float minimum, float maximum) : base(definition)
    {
        this.mDimensions = dimensions;
        this.mSlider = new float[dimensions];
        this.mMinimum = minimum;
        this.mMaximum = maximum;
        for (int i = 0; i < dimensions; i++)
        {
            this.mSlider[i] = 1f;
        }
    }
    
    
    public static GUIDebugMenuEntryVector Create(string label, GUIDebugMenu parentMenu, GUIDebugMenuEntrySubmenu parentItem, int dimensions, float minimum, float maximum, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent)
    {
        GUIDebugMenuItemDefinition definition = GUIDebugMenuItemDefinition.CreateForObject(label, parentMenu, parentItem, update, queryCurrent);
        return new GUIDebugMenuEntryVector(definition, dimensions, minimum, maximum);
    }
    
    
    public override bool OnGUI(float top, float left)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        float guiElementPadding = parentMenu.DisplaySettings.guiElementPadding;
        float guiElementPadding2 = parentMenu.DisplaySettings.guiElementPadding;
        float num = parentMenu.GetMenuWidth() - 2f * guiElementPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        float num2 = parentMenu.GetDefaultElementHeight() - 2f * guiElementPadding2;
        // Only the vector matching mDimensions is unboxed and the others stay zero. Unboxing
        // throws InvalidCastException unless the stored value is exactly that vector type.
        Vector2 vector = (this.mDimensions == 2) ? ((Vector2)this.GetCurrentValue()) : Vector2.zero;
        Vector3 vector2 = (this.mDimensions == 3) ? ((Vector3)this.GetCurrentValue()) : Vector3.zero;
        Vector4 vector3 = (this.mDimensions == 4) ? ((Vector4)this.GetCurrentValue()) : Vector4.zero;
        bool result = false;
        if (this.mDimensions == 2)
        {
            this.mSlider[0] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector.x, this.mMinimum, this.mMaximum);
            this.mSlider[1] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector.y, this.mMinimum, this.mMaximum);
        }
        else if (this.mDimensions == 3)
        {
            this.mSlider[0] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector2.x, this.mMinimum, this.mMaximum);
            this.mSlider[1] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector2.y, this.mMinimum, this.mMaximum);
            this.mSlider[2] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector2.z, this.mMinimum, this.mMaximum);
        }
        else if (this.mDimensions == 4)
        {
            this.mSlider[0] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector3.x, this.mMinimum, this.mMaximum);
            this.mSlider[1] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector3.y, this.mMinimum, this.mMaximum);
            this.mSlider[2] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector3.z, this.mMinimum, this.mMaximum);
            this.mSlider[3] = (float)GUIDebugMenuEntryValueType<float>.NormalizeNumericValue(vector3.w, this.mMinimum, this.mMaximum);
        }
        else
        {
            this.mSlider[0] = (this.mSlider[1] = (this.mSlider[2] = (this.mSlider[3] = 0f)));
        }

        int num3;
        for (num3 = 0; num3 < this.mDimensions; num3++)
        {
            float height = num2 * 0.5f;
            float top2 = top + guiElementPadding2;
            float top3 = top2 + height;
            float height2 = height;
            string text = string.Empty;
            int num4 = num3;
            switch (num4)
            {
                case 0:
                    text = "{0}.x= {1:F1}";
                    break;
                case 1:
                    text = "{0}.y= {1:F1}";
                    break;
                case 2:
                    text = "{0}.z= {1:F1}";
                    break;
                case 3:
                    text = "{0}.w= {1:F1}";
                    break;
            }
            GUI.color = parentMenu.DisplaySettings.textLabelColor;
            // The label shows the slider times (max − min) with one decimal. A range of 0..20 with
            // the slider at 0.25 shows 5.0.
            GUI.Label(new Rect(left + guiElementPadding, top2, num, height), string.Format(text, GetLabel(), this.mSlider[num3] * (this.mMaximum - this.mMinimum)));
            GUI.color = parentMenu.DisplaySettings.numericSliderColor;
            // Sliders always run 0..1. The real range is applied only through the normalize and
            // denormalize calls.
            this.mSlider[num3] = GUI.HorizontalSlider(new Rect(left + guiElementPadding, top3, num, height2), this.mSlider[num3], 0f, 1f);
            result |= GUI.changed;
            top += parentMenu.DisplaySettings.guiElementHeight;
        }
        GUI.color = parentMenu.DisplaySettings.defaultColor;
        if (result)
        {
            if (this.mDimensions == 2)
            {
                // Only the edited components are overwritten. Every other field keeps what was
                // read from the current value.
                vector.x = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[0], this.mMinimum, this.mMaximum);
                vector.y = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[1], this.mMinimum, this.mMaximum);
                OnChange(vector);
            }
            else if (this.mDimensions == 3)
            {
                vector2.x = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[0], this.mMinimum, this.mMaximum);
                vector2.y = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[1], this.mMinimum, this.mMaximum);
                vector2.z = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[2], this.mMinimum, this.mMaximum);
                OnChange(vector2);
            }
            else if (this.mDimensions == 4)
            {
                vector3.x = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[0], this.mMinimum, this.mMaximum);
                vector3.y = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[1], this.mMinimum, this.mMaximum);
                vector3.z = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[2], this.mMinimum, this.mMaximum);
                vector3.w = (float)GUIDebugMenuEntryValueType<float>.DenormalizeNumericValue(this.mSlider[3], this.mMinimum, this.mMaximum);
                OnChange(vector3);
            }
        }
        return result;
    }
    
    
    public override float GetHeight()
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        // One row per dimension, or zero without a parent menu.
        return (null == parentMenu) ? 0f : ((float)this.mDimensions * parentMenu.DisplaySettings.guiElementHeight);
    }
}
