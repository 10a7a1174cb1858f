using UnityEngine;
using System.Text.RegularExpressions;
using System;

public static class GUIHelpers
{
	public const float defaultLineHeight = 22;

	/// <summary>
    /// Returns the current mouse state based on the UnityEngine.Event.current.type.
    /// </summary>
    public static MouseState GetCurrentMouseState()
    {
        if(Event.current.type == EventType.MouseDown)
        {
            if(Event.current.button == 0)
                return MouseState.LeftButtonDown;
            
            if(Event.current.button == 1)
                return MouseState.RightButtonDown;
        }
        else if(Event.current.type == EventType.MouseDrag)
        {
            if(Event.current.button == 0)
                return MouseState.LeftButtonHeld;
            
            if(Event.current.button == 1)
                return MouseState.RightButtonHeld;
        }
        
        return MouseState.None;
    }
    
    /// <summary>
    /// Converts the mouse input into the format accepted by GUI functions.
    /// </summary>
    public static Vector3 MouseToGUIPosition(Vector3 inputPosition)
    {
        inputPosition.y = Screen.height - inputPosition.y;
        return inputPosition;
    }
    
    /// <summary>
    /// Converts the GUI input into the format accepted by general mouse use.
    /// </summary>
    public static Vector3 GUIToMousePosition(Vector3 guiPosition)
    {
        return MouseToGUIPosition(guiPosition);
    }

    /// <summary>
    /// Returns the height of one pixel in world unit space along the Y axis.
    /// </summary>
    public static float GetHeightOfOnePixelInWorldSpace(Camera camera, float depth)
    {
        return (camera.ScreenToWorldPoint(Vector3.up + Vector3.forward * depth) - camera.ScreenToWorldPoint(Vector3.zero + Vector3.forward * depth)).y;
    }

    public static GUIStyleState CopyGUIStyleState(GUIStyleState source)
    {
        var dest = new GUIStyleState();

        dest.background = source.background;
        dest.textColor = source.textColor;

        return dest;
    }
    
    /// <summary>
    /// Finds the number suffix of the font's name and returns it as an integer.
    /// </summary>
    public static int GetFontSizeFromFontNameSuffix(Font font)
    {
        var regex = new Regex("[0-9]+$");

        if(!regex.IsMatch(font.name))
            throw new FormatException("Font name must end with one or more numeric characters.");
            
        return int.Parse(regex.Match(font.name).Value);
    }
}
