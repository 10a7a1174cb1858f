using UnityEngine;

/// <summary>
/// Encapsulates a menu entry.
/// </summary>
public class GUIDebugMenuEntry
{
  /// <summary>
  /// Definition of the entry: label, value range, callbacks and parents.
  /// </summary>
  protected GUIDebugMenuItemDefinition mDefinition;

  /// <summary>
  /// Creates the menu entry from its definition.
  /// </summary>
  public GUIDebugMenuEntry(GUIDebugMenuItemDefinition definition)
  {
    this.mDefinition = definition;
  }

  public object GetCurrentValue()
  {
    return mDefinition.queryCurrentValue(this);
  }

  public object GetMinimumValue()
  {
    return mDefinition.minimumValue;
  }

  public object GetMaximumValue()
  {
    return mDefinition.maximumValue;
  }

  public string GetLabel()
  {
    return mDefinition.label;
  }

  protected GUIDebugMenu GetParentMenu()
  {
    return mDefinition.parentMenu;
  }

  /// <summary>
  /// Gets the parent menu item for this entry, if any exists.
  /// </summary>
  /// <returns>First parent.</returns>
  public GUIDebugMenuEntrySubmenu GetParentMenuItem()
  {
    return mDefinition.parentItem;
  }

  /// <summary>
  /// Gets the root-level parent for this entry, if any exists.
  /// </summary>
  /// <returns>Root-most parent.</returns>
  public GUIDebugMenuEntrySubmenu GetRootMenuItem()
  {
    GUIDebugMenuEntrySubmenu rootItem = (this as GUIDebugMenuEntrySubmenu) ?? mDefinition.parentItem;
    while (null != rootItem && null != rootItem.mDefinition.parentItem)
    {
      rootItem = rootItem.mDefinition.parentItem;
    }
    return rootItem;
  }

  /// <summary>
  /// Invokes the callback bound to the data structure passed in.
  /// </summary>
  /// <param name="newValue">Value to be set.</param>
  public void OnChange(object newValue)
  {
    mDefinition.updateCallback(newValue);
  }
  
  public virtual bool OnGUI(float top, float left)
  {
    return false;
  }
  
  public virtual float GetHeight()
  {
    GUIDebugMenu parentMenu = GetParentMenu();
    return (null != parentMenu) ? parentMenu.GetDefaultElementHeight() : 0;
  }
}
