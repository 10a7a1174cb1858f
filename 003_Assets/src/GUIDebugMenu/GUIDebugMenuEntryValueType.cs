/*
 * Draws one editable debug-menu row for a value of type T and writes user edits back through the
 * entry's update callback. OnGUI picks an editor by the kind of T: a cycling button for enums, a
 * text field for strings, a toggle for booleans, or a label plus 0..1 slider for numeric
 * primitives. The slider is kept in normalized space: NormalizeNumericValue maps the current value
 * into [0, 1] using the definition's minimum and maximum, and DenormalizeNumericValue maps the
 * slider position back into T before OnChange is called. Any other T draws nothing and reports no
 * update.
 */
using System;
using UnityEngine;

/// <summary>
/// Encapsulates a menu entry including supported primitive types in addition to enum and (deferred) struct types.
/// </summary>
public class GUIDebugMenuEntryValueType<T> : GUIDebugMenuEntry where T : IComparable
{
  /// <summary>
  /// Slider position in [0, 1] for numeric entries. OnGUINumeric recomputes it from the current
  /// value on every pass, so changes made outside the menu show up on the next draw.
  /// </summary>
  protected double mSliderValue;

  public GUIDebugMenuEntryValueType(GUIDebugMenuItemDefinition definition) 
    : base(definition)
  {
    // Starts at the minimum end of the range until the first numeric draw sets it.
    mSliderValue = 0.0;
  }
  
  private bool IsStringType()
  {
    return TypeCode.String == Type.GetTypeCode(typeof(T));
  }

  private bool IsBooleanType()
  {
    return TypeCode.Boolean == Type.GetTypeCode(typeof(T));
  }

  private bool IsEnumType()
  {
    return typeof(T).IsEnum;
  }

  private string[] GetEnumStrings()
  {
    return (IsEnumType() ? Enum.GetNames(typeof(T)) : null);
  }
  
  private int GetEnumCount()
  {
    return ((true == IsEnumType()) ? Enum.GetValues(typeof(T)).Length : 0);
  }
  
  /// <summary>
  /// Tests whether type is a supported numeric primitive (and not an enum).
  /// </summary>
  private bool IsNumericType()
  {
    bool numeric = false;
    
    // Type.GetTypeCode on an enum returns the code of its underlying integer type, so enums must
    // be excluded here or they would be treated as plain numbers.
    if (false == IsEnumType())
    {
      TypeCode typeCode = Type.GetTypeCode(typeof(T));
      numeric = (typeCode == TypeCode.Byte || typeCode == TypeCode.Char || typeCode == TypeCode.SByte ||
                 typeCode == TypeCode.Int16 || typeCode == TypeCode.Int32 || typeCode == TypeCode.Int64 ||
                 typeCode == TypeCode.UInt16 || typeCode == TypeCode.UInt32 || typeCode == TypeCode.UInt64 ||
                 typeCode == TypeCode.Single || typeCode == TypeCode.Double || typeCode == TypeCode.Decimal); 
    }
    
    return numeric;
  }
  
  /// <param name="count">Receives the number of enum values.</param>
  /// <returns>Index of the current value or -1.</returns>
  private int GetEnumCurrentValueIndex(ref int count)
  {
    // Enum.GetValues and Enum.GetNames are ordered the same way, so the index found here also
    // selects the matching name in OnGUIEnum.
    T[] values = (T[])Enum.GetValues(typeof(T));
    int current = 0;
    int found = -1;
    
    // Linear search for matching value
    foreach (T value in values)
    {
      // Enum derived classes must evaluate to 0
      if (0 == value.CompareTo(mDefinition.queryCurrentValue(this)))
      {
        found = current;
        break;
      }
      ++current;
    }
    
    // Return results
    count = (null == values) ? 0 : values.Length;
    // Returns -1 when the current value matches none of the declared members, for example a
    // combined or cast value.
    return ((null == values || 0 > found || found >= values.Length) ? -1 : found);
  }

  private void CycleEnumValue(int direction)
  {
    T[] values = (T[])Enum.GetValues(typeof(T));
    int count = 0;
    // count is required by the signature but not used here; values.Length serves the same purpose
    // below.
    int found = GetEnumCurrentValueIndex(ref count);
    
    // Enum is valid and current value is found
    if ( (null != values) && (0 <= found) && (found < values.Length) )
    {
      // Wrap right to the first index, stop left at the first index
      if (0 < direction)
      {
        // Forward steps wrap around: with 3 values and found = 2, ++found gives 3, which equals
        // Length, so the result is 0.
        found = ( (values.Length == ++found) ? 0 : found );
      }
      else
      {
        // Backward steps clamp instead of wrapping: from index 0, --found gives -1, so it stays at
        // 0.
        found = ( (0 > --found) ? 0 : found );
      }
      
      // The value passed is a boxed T taken from the enum's own value list, so the update callback
      // always receives a declared member.
      OnChange(values[found]);
    }
  }
  
  public override bool OnGUI(float top, float left)
  {
    GUIDebugMenu parentMenu = GetParentMenu();
    // The same padding is applied on all four sides of the row.
    float padding = parentMenu.DisplaySettings.guiElementPadding;
    float paddingHeight = parentMenu.DisplaySettings.guiElementPadding;
    // With the default settings (menu width 300, padding 5, scroll bar hint 18) this gives 300 - 5
    // - 5 - 18 = 272 pixels.
    float width = parentMenu.GetMenuWidth() - parentMenu.DisplaySettings.guiElementPadding - parentMenu.DisplaySettings.guiElementPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
    // With the default element height of 64 and padding 5, the drawable height is 64 - 10 = 54,
    // which the editors split into two 27-pixel halves.
    float height = parentMenu.GetDefaultElementHeight() - paddingHeight - paddingHeight;
    bool updated = false;

    top += paddingHeight;
    left += padding;
    
    // The enum test has to come first, because an enum's TypeCode is that of its underlying
    // integer and would otherwise reach the numeric branch.
    if ( IsEnumType() )
    {
      updated = OnGUIEnum(top, left, width, height);
    }
    else if ( IsStringType() )
    {
      updated = OnGUIString(top, left, width, height);
    }
    else if ( IsBooleanType() )
    {
      updated = OnGUIBoolean(top, left, width, height);
    }
    else if ( IsNumericType() )
    {
      TypeCode typeCode = Type.GetTypeCode(typeof(T));
      updated = OnGUINumeric(top, left, width, height, typeCode);
    }
    
    // true only when this call pushed a new value through OnChange during this pass.
    return updated;
  }
  
  private bool OnGUIString(float top, float left, float width, float height)
  {
    GUIDebugMenu parentMenu = GetParentMenu();
    // The cast uses as, so a null or non-string current value is shown as an empty field rather
    // than throwing.
    string originalValue = GetCurrentValue() as string;
    string newValue = null;
    float labelTop = top;
    float labelHeight = height * 0.5f;
    float valueTop = labelTop + labelHeight;
    float valueHeight = labelHeight;
    bool updated = false;

    if (null == originalValue)
    {
      originalValue = String.Empty;
    }

    GUI.color = parentMenu.DisplaySettings.textLabelColor;
    GUI.Label(new Rect(left, labelTop, width, labelHeight), GetLabel());
    GUI.color = parentMenu.DisplaySettings.textValueColor;
    newValue = GUI.TextField(new Rect(left, valueTop, width, valueHeight), originalValue);
    
    // GUI.changed can be set by any control drawn earlier in the same pass, so the text is also
    // compared with the original to avoid firing the callback when nothing in this field changed.
    if (GUI.changed && !newValue.Equals(originalValue))
    {
      OnChange(newValue);
      updated = true;
    }

    // GUI.color is global state, so it is restored to the theme default so later controls are not
    // tinted.
    GUI.color = parentMenu.DisplaySettings.defaultColor;
    return updated;
  }
  
  private bool OnGUIEnum(float top, float left, float width, float height)
  {
    string[] enumStrings = GetEnumStrings();
    int count = 0;
    // count receives the number of enum members and is used to check that found is a usable index.
    int found = GetEnumCurrentValueIndex(ref count);
    bool updated = false;

    // When the current value matches no declared member, no label or button is drawn for this
    // entry.
    if ( (0 <= found) && (found < count) )
    {
      GUIDebugMenu parentMenu = GetParentMenu();
      float labelTop = top;
      float labelHeight = height * 0.5f;
      float valueTop = labelTop + labelHeight;
      float valueHeight = labelHeight;
      
      GUI.color = parentMenu.DisplaySettings.enumLabelColor;
      GUI.Label(new Rect(left, labelTop, width, labelHeight), GetLabel());
      GUI.color = parentMenu.DisplaySettings.enumValueColor;
      // Clicking advances to the next member, wrapping from the last back to the first.
      if (GUI.Button(new Rect(left, valueTop, width, valueHeight), enumStrings[found]))
      {
        CycleEnumValue(1);
        updated = true;
      }

      GUI.color = parentMenu.DisplaySettings.defaultColor;
    }

    return updated;
  }
  
  private bool OnGUIBoolean(float top, float left, float width, float height)
  {
    GUIDebugMenu parentMenu = GetParentMenu();
    bool updated = false;
    // The query must return a boxed bool; unboxing any other type throws an InvalidCastException.
    bool originalValue = (bool)mDefinition.queryCurrentValue(this);
    
    GUI.color = parentMenu.DisplaySettings.booleanToggleColor;
    // The toggle caption shows the label and the current state on two lines, for example "God
    // Mode" followed by "TRUE".
    bool newValue = GUI.Toggle(new Rect(left, top, width, height), originalValue, string.Format("{0}{1}{2}", this.GetLabel(), System.Environment.NewLine, (!originalValue ? "FALSE" : "TRUE")));
    GUI.color = parentMenu.DisplaySettings.defaultColor;

    if (newValue != originalValue)
    {
      // Sending the negated original is equivalent to sending newValue, because the two differ
      // only when the toggle flipped.
      OnChange(!originalValue);
      updated = true;
    }

    return updated;
  }
  
  /// <summary>
  /// Draws a label with the current value and a slider over the normalized [MIN, MAX] value range.
  /// 
  /// <code>
  /// bounded with {0:F2} style formatting:
  /// 
  /// [MIN                        [CURRENT              MAX]]
  /// [0.25                        0.75                 0.95]
  /// </code>
  /// </summary>
  private bool OnGUINumeric(float top, float left, float width, float height, TypeCode typeCode)
  {
    GUIDebugMenu parentMenu = GetParentMenu();
    string labelFormat = null;
    bool updated = false;

    switch(typeCode)
    {
    case TypeCode.Char:
    case TypeCode.SByte:
    case TypeCode.Byte:
    case TypeCode.Int16:
    case TypeCode.UInt16:
    case TypeCode.Int32:
    case TypeCode.UInt32:
    case TypeCode.Int64:
    case TypeCode.UInt64:
      // Integer-like types, char included, show their exact value.
      labelFormat = "{0}";
      break;

    case TypeCode.Single:
    case TypeCode.Double:
    case TypeCode.Decimal:
      // Floating-point and decimal values are shown with two decimals, for example 0.75.
      labelFormat = "{0:F2}";
      break;

    default:
      break;
    }

    // Selection constrained to supported numerics - not structs
    if (null != labelFormat)
    {
      float labelTop = top;
      float labelHeight = height * 0.5f;
      float sliderTop = top + labelHeight;
      float sliderHeight = labelHeight;
      // Builds a second format string: for label "Speed" and a float value this is "Speed=
      // {0:F2}", which is then filled with the current value on the label line.
      string labelFormatValue = string.Format("{0}= {1}", GetLabel(), labelFormat);

      // The minimum and maximum must be boxed as the same T as the value, because every cast and
      // CompareTo in the normalizer expects that exact type.
      mSliderValue = NormalizeNumericValue(mDefinition.queryCurrentValue(this), mDefinition.minimumValue, mDefinition.maximumValue);

      GUI.color = parentMenu.DisplaySettings.numericLabelColor;
      GUI.Label(new Rect(left, labelTop, width, labelHeight), string.Format(labelFormatValue, GetCurrentValue()));
      GUI.color = parentMenu.DisplaySettings.numericSliderColor;
      float newSliderValue = GUI.HorizontalSlider(new Rect(left, sliderTop, width, sliderHeight), (float)mSliderValue, 0F, 1F);
      GUI.color = parentMenu.DisplaySettings.defaultColor;
      // Approximately avoids pushing a new value for float noise when the slider has not really
      // moved.
      if (!Mathf.Approximately((float)mSliderValue, newSliderValue))
      {
        mSliderValue = newSliderValue;
        // The value sent is the slider position mapped back into T, so for integer types it can
        // land between two slider positions and be truncated.
        OnChange(DenormalizeNumericValue(mSliderValue, mDefinition.minimumValue, mDefinition.maximumValue));
        updated = true;
      }
    }

    return updated;
  }

  /// <summary>
  /// Returns 0.0 when the value equals the minimum and 1.0 when it equals the maximum, without
  /// dividing; otherwise it returns (value - minimum) / (maximum - minimum). For an Int32 value of
  /// 5 in the range 0..10 this gives 5 / 10 = 0.5. A type not listed in the switch returns 0.0.
  /// </summary>
  public static double NormalizeNumericValue(object currentValue, object minimumValue, object maximumValue)
  {
    double normalized = 0.0;
    TypeCode typeCode = Type.GetTypeCode(typeof(T));
    switch (typeCode)
    {
    case TypeCode.SByte:
      {
        // Unboxing requires the exact type, so a boxed int passed for an sbyte entry throws an
        // InvalidCastException.
        sbyte value = (sbyte)currentValue;
        sbyte minimum = (sbyte)minimumValue;
        sbyte maximum = (sbyte)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Byte:
      {
        byte value = (byte)currentValue;
        byte minimum = (byte)minimumValue;
        byte maximum = (byte)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Char:
      {
        char value = (char)currentValue;
        char minimum = (char)minimumValue;
        char maximum = (char)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Int16:
      {
        Int16 value = (Int16)currentValue;
        Int16 minimum = (Int16)minimumValue;
        Int16 maximum = (Int16)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.UInt16:
      {
        UInt16 value = (UInt16)currentValue;
        UInt16 minimum = (UInt16)minimumValue;
        UInt16 maximum = (UInt16)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Int32:
      {
        Int32 value = (Int32)currentValue;
        Int32 minimum = (Int32)minimumValue;
        Int32 maximum = (Int32)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.UInt32:
      {
        UInt32 value = (UInt32)currentValue;
        UInt32 minimum = (UInt32)minimumValue;
        UInt32 maximum = (UInt32)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Int64:
      {
        long value = (long)currentValue;
        long minimum = (long)minimumValue;
        long maximum = (long)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.UInt64:
      {
        UInt64 value = (UInt64)currentValue;
        UInt64 minimum = (UInt64)minimumValue;
        UInt64 maximum = (UInt64)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)(value - minimum) / (double)(maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Single:
      {
        float value = (float)currentValue;
        float minimum = (float)minimumValue;
        float maximum = (float)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((value - minimum) / (maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Double:
      {
        double value = (double)currentValue;
        double minimum = (double)minimumValue;
        double maximum = (double)maximumValue;
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((value - minimum) / (maximum - minimum)) : 1.0)
                      : 0.0);
      }
      break;
    case TypeCode.Decimal:
      {
        decimal value = (decimal)currentValue;
        decimal minimum = (decimal)minimumValue;
        decimal maximum = (decimal)maximumValue;
        // The decimal ratio is computed in decimal and converted to double only at the end.
        normalized = ((0 != ((currentValue as IComparable).CompareTo(minimumValue))) 
                      ? ((0 != ((currentValue as IComparable).CompareTo(maximumValue))) ? ((double)((value - minimum) / (maximum - minimum))) : 1.0)
                      : 0.0);
      }
      break;
    default:
      break;
    }
    
    return normalized;
  }

  /// <summary>
  /// Maps a slider position in [0, 1] back to a boxed T by linear interpolation between the minimum
  /// and maximum. Inputs within 0.0001 of either end snap to that end exactly, so rounding cannot
  /// keep a value just short of its limit.
  /// </summary>
  public static object DenormalizeNumericValue(double input, object minimumValue, object maximumValue)
  {
    // Non-numeric T falls through the switch and returns default(T).
    object result = default(T);
    
    // Only linearly interpolate the value if endpoints are not requested
    bool atMin = (0.0001 >= input); // pseudo (min <= input)
    bool atMax = (0.9999 <= input); // pseudo (max >= input)
    
    TypeCode typeCode = Type.GetTypeCode( typeof(T) );
    switch (typeCode)
    {
    case TypeCode.SByte:
      {
        sbyte minimum = (sbyte)minimumValue;
        sbyte maximum = (sbyte)maximumValue;
        // The interpolation is done in double and the cast truncates toward zero: for a range of
        // 0..10 and an input of 0.55, 0 + 5.5 becomes 5.
        result = (atMin ? minimum : (atMax ? maximum : (sbyte)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.Byte:
      {
        byte minimum = (byte)minimumValue;
        byte maximum = (byte)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (byte)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.Char:
      {
        char minimum = (char)minimumValue;
        char maximum = (char)maximumValue;
        // The interpolated value is narrowed through UInt16 because char arithmetic yields a
        // number rather than a char.
        result = (char)(atMin ? minimum : (atMax ? maximum : (UInt16)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.Int16:
      {
        Int16 minimum = (Int16)minimumValue;
        Int16 maximum = (Int16)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (Int16)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.UInt16:
      {
        UInt16 minimum = (UInt16)minimumValue;
        UInt16 maximum = (UInt16)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (UInt16)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.Int32:
      {
        Int32 minimum = (Int32)minimumValue;
        Int32 maximum = (Int32)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (Int32)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.UInt32:
      {
        UInt32 minimum = (UInt32)minimumValue;
        UInt32 maximum = (UInt32)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (UInt32)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.Int64:
      {
        long minimum = (long)minimumValue;
        long maximum = (long)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (Int64)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.UInt64:
      {
        UInt64 minimum = (UInt64)minimumValue;
        UInt64 maximum = (UInt64)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (UInt64)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.Single:
      {
        float minimum = (float)minimumValue;
        float maximum = (float)maximumValue;
        result = (atMin ? minimum : (atMax ? maximum : (float)( minimum + (input * (maximum - minimum)) ) ));
      }
      break;
    case TypeCode.Double:
      {
        double minimum = (double)minimumValue;
        double maximum = (double)maximumValue;
        // The double case interpolates directly with no endpoint snapping; for a range of
        // 0.25..0.95 and an input of 0.5 the result is 0.25 + 0.5 * 0.7 = 0.6.
        double double_denormalized = minimum + (input * (maximum - minimum));
        result = double_denormalized;
      }
      break;
    case TypeCode.Decimal:
      {
        decimal minimum = (decimal)minimumValue;
        decimal maximum = (decimal)maximumValue;
        // The input is converted to decimal first so the rest of the arithmetic stays in decimal
        // precision.
        decimal decimal_denormalized = (minimum + ((decimal)input * (maximum - minimum)));
        result = decimal_denormalized;
      }
      break;
    default:
      break;
    }
    
    return result;
  }
}
