/*
 * Debug-menu entry drawn as a single padded button in the callback label colour. A click calls
 * OnChange with the entry itself and returns true, which stops the containing submenu list from
 * drawing further entries that frame.
 */
using UnityEngine;

public class GUIDebugMenuItemCallback : GUIDebugMenuEntry
{
    public GUIDebugMenuItemCallback(GUIDebugMenuItemDefinition definition) : base (definition)
    {
    }
    
    
    public override bool OnGUI(float top, float left)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        float guiElementPadding = parentMenu.DisplaySettings.guiElementPadding;
        float guiElementPadding2 = parentMenu.DisplaySettings.guiElementPadding;
        float num = parentMenu.GetMenuWidth() - 2f * guiElementPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        float num2 = parentMenu.GetDefaultElementHeight() - 2f * guiElementPadding2;
        Rect position = new Rect(left + guiElementPadding, top + guiElementPadding2, num, num2);
        bool result = false;
        GUI.color = parentMenu.DisplaySettings.callbackLabelColor;
        if (GUI.Button(position, this.GetLabel()))
        {
            // Passes the entry itself as the value, since a callback entry holds no data.
            this.OnChange(this);
            result = true;
        }
        GUI.color = parentMenu.DisplaySettings.defaultColor;
        return result;
    }
}
