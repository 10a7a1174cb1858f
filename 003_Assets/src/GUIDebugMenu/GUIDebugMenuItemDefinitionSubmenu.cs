/*
 * Tells whether a menu item definition opens a submenu: it is true only when the item's
 * updateCallback delegate equals GUIDebugMenuEntrySubmenu.OnSelectCallback.
 */
using System;

public partial class GUIDebugMenuItemDefinition
{
    public bool IsSubmenuType()
    {
        return this.updateCallback == (Action<object>)GUIDebugMenuEntrySubmenu.OnSelectCallback;
    }
}
