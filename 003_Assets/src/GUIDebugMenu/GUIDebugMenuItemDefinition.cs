/*
 * Holds what an entry needs: label, owning menu, parent submenu, update callback, value query and
 * optional bounds. The private constructor is reached only through the static factories, which set
 * the entry's kind by which fields they leave null. A callback definition has only an update.
 * Object, string and enum definitions add a query, and data definitions also add bounds. Submenu
 * definitions wire in the submenu's own static delegates. IsCallbackType and IsValueType classify
 * a definition by these null checks.
 */
using System;
using UnityEngine;

public partial class GUIDebugMenuItemDefinition
{
    public string label;
    
    public GUIDebugMenu parentMenu;
    
    /// <summary>
    /// Null for the root item, which is what IsRootMenuItem tests.
    /// </summary>
    public GUIDebugMenuEntrySubmenu parentItem;
    
    public Action<object> updateCallback;
    
    /// <summary>
    /// Receives the entry and returns its current value boxed.
    /// </summary>
    public Func<GUIDebugMenuEntry, object> queryCurrentValue;
    
    public object minimumValue;
    
    public object maximumValue;
    
    private GUIDebugMenuItemDefinition(string _label, GUIDebugMenu _parentMenu, GUIDebugMenuEntrySubmenu _parentItem, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent, object minimum, object maximum)
    {
        this.label = _label;
        this.parentMenu = _parentMenu;
        this.parentItem = _parentItem;
        this.updateCallback = update;
        this.queryCurrentValue = queryCurrent;
        this.minimumValue = minimum;
        this.maximumValue = maximum;
    }


    public bool IsCallbackType()
    {
        // For example, a CreateForCallback result qualifies, but a CreateForObject result fails
        // because its query is set.
        return null != this.updateCallback && null == this.queryCurrentValue && null == this.minimumValue && null == this.maximumValue;
    }
    
    public bool IsValueType()
    {
        // A definition with both delegates counts as a value type unless IsSubmenuType excludes
        // it.
        return null != this.updateCallback && null != this.queryCurrentValue && !this.IsSubmenuType();
    }
    
    
    public static GUIDebugMenuItemDefinition CreateForSubmenu(string _label, GUIDebugMenu _parentMenu, GUIDebugMenuEntrySubmenu _parentItem)
    {
        // Routing the query to QueryCurrentValue makes GetCurrentValue on a submenu return its
        // child list.
        return new GUIDebugMenuItemDefinition(_label, _parentMenu, _parentItem, new Action<object>(GUIDebugMenuEntrySubmenu.OnSelectCallback), new Func<GUIDebugMenuEntry, object>(GUIDebugMenuEntrySubmenu.QueryCurrentValue), null, null);
    }
    
    
    public static GUIDebugMenuItemDefinition CreateForCallback(string _label, GUIDebugMenu _parentMenu, GUIDebugMenuEntrySubmenu _parentItem, Action<object> update)
    {
        return new GUIDebugMenuItemDefinition(_label, _parentMenu, _parentItem, update, null, null, null);
    }
    
    
    public static GUIDebugMenuItemDefinition CreateForObject(string _label, GUIDebugMenu _parentMenu, GUIDebugMenuEntrySubmenu _parentItem, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent)
    {
        return new GUIDebugMenuItemDefinition(_label, _parentMenu, _parentItem, update, queryCurrent, null, null);
    }
    
    
    public static GUIDebugMenuItemDefinition CreateForString(string _label, GUIDebugMenu _parentMenu, GUIDebugMenuEntrySubmenu _parentItem, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent)
    {
        // Produces the same definition as CreateForObject.
        return GUIDebugMenuItemDefinition.CreateForObject(_label, _parentMenu, _parentItem, update, queryCurrent);
    }
    
    
    public static GUIDebugMenuItemDefinition CreateForEnum(string _label, GUIDebugMenu _parentMenu, GUIDebugMenuEntrySubmenu _parentItem, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent)
    {
        // Produces the same definition as CreateForObject.
        return GUIDebugMenuItemDefinition.CreateForObject(_label, _parentMenu, _parentItem, update, queryCurrent);
    }
    
    
    public static GUIDebugMenuItemDefinition CreateForData(string _label, GUIDebugMenu _parentMenu, GUIDebugMenuEntrySubmenu _parentItem, Action<object> update, Func<GUIDebugMenuEntry, object> queryCurrent, object minimum, object maximum)
    {
        // The only factory that sets minimum and maximum.
        return new GUIDebugMenuItemDefinition(_label, _parentMenu, _parentItem, update, queryCurrent, minimum, maximum);
    }
}
