/*
 * Debug-menu entry that holds child entries. Each OnGUI picks one of three modes: a horizontal
 * toolbar when it has no parent item, a scrolling list of its children when the parent menu
 * reports it as the active submenu, and otherwise a single button. The children live in
 * mItemStorage and are reached through GetCurrentValue. This works because CreateForSubmenu wires
 * QueryCurrentValue to return that list. Opening goes through the parent menu's SetActiveSubmenu.
 * Closing pops the parent's active submenu and resets that submenu's selection and scroll.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIDebugMenuEntrySubmenu : GUIDebugMenuEntry
{
    /// <summary>
    /// Child entries. QueryCurrentValue returns this same list, so AddEntry and RemoveEntry change
    /// it in place.
    /// </summary>
    private List<GUIDebugMenuEntry> mItemStorage;
    
    /// <summary>
    /// Index of the opened child in toolbar mode, or -1 when none is open.
    /// </summary>
    private int mSelectedItemIndex;
    
    private Vector2 mScrollPosition;
    
    public GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition definition)
        : base(definition)
    {
        this.mItemStorage = new List<GUIDebugMenuEntry>();
        this.mSelectedItemIndex = -1;
        this.mScrollPosition = Vector2.zero;
    }
    
    
    public bool IsRootMenuItem()
    {
        return null == this.mDefinition.parentItem;
    }
    
    
    public int GetSelectedItemIndex()
    {
        return this.mSelectedItemIndex;
    }
    
    
    public int GetItemCount()
    {
        return (this.mItemStorage != null) ? this.mItemStorage.Count : 0;
    }
    
    
    public float GetExpandedMenuHeight()
    {
        // Sums the children's heights. The expanded list uses the same sum as its scroll content
        // height.
        List<GUIDebugMenuEntry> list = this.GetCurrentValue() as List<GUIDebugMenuEntry>;
        float num = 0f;
        foreach (GUIDebugMenuEntry current in list)
        {
            num += current.GetHeight();
        }
        return num;
    }
    
    
    public Vector2 GetScrollPosition()
    {
        return this.mScrollPosition;
    }
    
    
    public void ResetSelectionData()
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        this.mSelectedItemIndex = -1;
        // The root menu keeps its scroll position, so the toolbar does not jump back when a
        // submenu closes.
        if (parentMenu.GetRootMenu() != this)
        {
            this.mScrollPosition = Vector2.zero;
        }
    }
    
    
    public void AddEntry(GUIDebugMenuEntry entry)
    {
        List<GUIDebugMenuEntry> list = this.GetCurrentValue() as List<GUIDebugMenuEntry>;
        list.Add(entry);
    }
    
    
    public void RemoveEntry(GUIDebugMenuEntry entry)
    {
        List<GUIDebugMenuEntry> list = this.GetCurrentValue() as List<GUIDebugMenuEntry>;
        list.Remove(entry);
        // CloseSubmenu pops whatever submenu the parent menu currently has active, which is not
        // necessarily this one.
        this.CloseSubmenu();
    }
    
    
    public override bool OnGUI(float top, float left)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        bool result;
        if (this.IsRootMenuItem())
        {
            result = this.OnGUIAsToolbar(top, left);
        }
        else if (this == parentMenu.GetActiveSubmenu())
        {
            result = this.OnGUIExpanded(top, left);
        }
        else
        {
            result = this.OnGUICollapsed(top, left);
        }
        return result;
    }
    
    
    private bool OnGUIAsToolbar(float top, float left)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        bool result = false;
        // The toolbar is drawn only while the parent menu is expanded; otherwise this returns
        // false.
        if (parentMenu.GetExpanded())
        {
            bool flag = parentMenu.ToolbarMenuScrolls();
            float defaultElementHeight = parentMenu.GetDefaultElementHeight();
            List<GUIDebugMenuEntry> list = this.GetCurrentValue() as List<GUIDebugMenuEntry>;
            // Content width is one toolbar button width per child. For example, 5 children at 100
            // each make a 500-wide strip that scrolls horizontally when it is wider than the
            // visible area.
            float width = (float)list.Count * parentMenu.DisplaySettings.guiToolbarButtonWidth;
            // Adds room for a horizontal scrollbar when the toolbar scrolls.
            float num = defaultElementHeight + ((!flag) ? 0f : parentMenu.DisplaySettings.guiScrollBarThicknessHint);
            Rect position = new Rect(left, top, (float)Screen.width - ((!parentMenu.MenuToggleButton) ? 0f : parentMenu.DisplaySettings.guiMenuToggleButtonWidth), num);
            Rect viewRect = new Rect(0f, 0f, width, defaultElementHeight);
            // The selection before this frame's click, which is compared with the clicked index
            // below.
            int mSelectedItemIndex = this.mSelectedItemIndex;
            this.mScrollPosition = GUI.BeginScrollView(position, this.mScrollPosition, viewRect);
            Rect position2 = new Rect(0f, 0f, width, num);
            List<string> list2 = new List<string>();
            int num2 = 0;
            foreach (object current in this.mItemStorage)
            {
                // Each child is treated as a submenu for its label. The selected child gets the
                // expanded prefix and all others the collapsed prefix.
                string item = string.Format("{0}{1}", (this.mSelectedItemIndex != num2) ? parentMenu.DisplaySettings.toolbarCollapsedPrefix : parentMenu.DisplaySettings.toolbarExpandedPrefix, (current as GUIDebugMenuEntrySubmenu).GetLabel());
                list2.Add(item);
                num2++;
            }
            string[] contents = list2.ToArray();
            // Passing -1 keeps every button unhighlighted, so Toolbar returns -1 unless a button
            // was clicked during this event.
            int num3 = GUI.Toolbar(position2, -1, contents);
            if (num3 != -1)
            {
                // If a tab was already open, any click closes the active submenu first. Clicking
                // the open tab again therefore just closes it.
                if (mSelectedItemIndex != -1)
                {
                    this.CloseSubmenu();
                    result = true;
                }
                // A different tab closes every submenu still active, then opens the clicked one.
                if (num3 != -1 && num3 != mSelectedItemIndex)
                {
                    GUIDebugMenuEntrySubmenu activeSubmenu = parentMenu.GetActiveSubmenu();
                    while (activeSubmenu != null)
                    {
                        activeSubmenu.CloseSubmenu();
                        activeSubmenu = parentMenu.GetActiveSubmenu();
                    }
                    GUIDebugMenuEntrySubmenu submenu = list.ToArray()[num3] as GUIDebugMenuEntrySubmenu;
                    this.OpenSubmenu(num3, submenu);
                    result = true;
                }
            }
            GUI.EndScrollView();
        }
        return result;
    }

    private bool OnGUIExpanded(float top, float left)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        bool flag = parentMenu.ToolbarMenuScrolls();
        List<GUIDebugMenuEntry> list = this.GetCurrentValue() as List<GUIDebugMenuEntry>;
        float height = parentMenu.GetActiveSubmenu().GetHeight();
        float num = 0f;
        bool result = false;
        foreach (GUIDebugMenuEntry current in list)
        {
            num += current.GetHeight();
        }

        // Visible height is the content height, capped at the screen height minus the active
        // submenu's height and any toolbar scrollbar thickness. For example, a 600 screen, 30
        // height, 20 bar and 400 content give min(550, 400) = 400.
        float num2 = Mathf.Min((parentMenu.Location != GUIDebugMenu.eMenuLocation.Bottom) ? (Screen.height - height - ((!flag) ? 0f : parentMenu.DisplaySettings.guiScrollBarThicknessHint)) : (Screen.height - height - ((!flag) ? 0f : parentMenu.DisplaySettings.guiScrollBarThicknessHint)), num);
        float num3 = parentMenu.GetMenuWidth();
        Rect position = new Rect(left, top, num3, num2);
        // The view is narrowed by the scrollbar thickness so the vertical bar does not cover the
        // entries.
        num3 -= parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        Rect viewRect = new Rect(0f, 0f, num3, num);
        this.mScrollPosition = GUI.BeginScrollView(position, this.mScrollPosition, viewRect);
        // Children are drawn in scroll-view coordinates, starting from the view's origin.
        float num4 = viewRect.y;
        float num5 = viewRect.x;

        foreach (GUIDebugMenuEntry current2 in list)
        {
            float height2 = current2.GetHeight();
            viewRect.y = num4;
            viewRect.height = height2;
            GUI.Box(viewRect, string.Empty);
            if (current2.OnGUI(num4, num5))
            {
                result = true;
                // Drawing stops at the first child that reports a change. Later children are
                // skipped for this frame and true is passed up.
                break;
            }
            num4 += height2;
        }
        GUI.EndScrollView();
        return result;
    }

    
    private bool OnGUICollapsed(float top, float left)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        float guiElementPadding = parentMenu.DisplaySettings.guiElementPadding;
        float guiElementPadding2 = parentMenu.DisplaySettings.guiElementPadding;
        float num = parentMenu.GetMenuWidth() - 2f * guiElementPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        // The button height comes from the active submenu's height minus padding.
        float num2 = parentMenu.GetActiveSubmenu().GetHeight() - 2f * guiElementPadding2;
        Rect position = new Rect(left + guiElementPadding, top + guiElementPadding2, num, num2);
        string text = string.Format("{0}{1}", this.GetLabel(), parentMenu.DisplaySettings.submenuPostfix);
        bool result = false;
        GUI.color = parentMenu.DisplaySettings.submenuLabelColor;
        if (GUI.Button(position, text))
        {
            // Once this submenu is active, the next frame finds it as the parent's active submenu
            // and draws it expanded.
            parentMenu.SetActiveSubmenu(this);
            result = true;
        }
        GUI.color = parentMenu.DisplaySettings.defaultColor;
        return result;
    }
    
    
    public void CloseSubmenu()
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        GUIDebugMenuEntrySubmenu guiDebugMenuEntrySubmenu = parentMenu.PopActiveSubmenu();
        guiDebugMenuEntrySubmenu.ResetSelectionData();
    }
    
    
    private void OpenSubmenu(int index, GUIDebugMenuEntrySubmenu submenu)
    {
        GUIDebugMenu parentMenu = this.GetParentMenu();
        parentMenu.SetActiveSubmenu(submenu);
        this.mSelectedItemIndex = index;
        // A newly opened submenu starts with selection 0.
        submenu.mSelectedItemIndex = 0;
    }
    
    
    public static void OnSelectCallback(object sender)
    {
        GUIDebugMenuEntrySubmenu guiDebugMenuEntrySubmenu = sender as GUIDebugMenuEntrySubmenu;
    }
    
    
    /// <summary>
    /// CreateForSubmenu passes this as the value query. It hands back the live child list rather
    /// than a copy.
    /// </summary>
    public static List<GUIDebugMenuEntry> QueryCurrentValue(object boxedSubmenuEntry)
    {
        GUIDebugMenuEntrySubmenu guiDebugMenuEntrySubmenu = boxedSubmenuEntry as GUIDebugMenuEntrySubmenu;
        return guiDebugMenuEntrySubmenu.mItemStorage;
    }
}
