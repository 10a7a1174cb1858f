/*
 * Links a dfTabstrip to the TabControl on each of its pages. Awake wakes every page, and an index
 * change unselects the old page and selects the new one. Showing the strip runs Init on every page
 * and opens start_tab. Hiding it unselects the current page and clears all pages.
 */
using UnityEngine;

public class TabController : MonoBehaviour
{
    public dfTabstrip strip;

    public bool containTabControl = true;

    private TabControl[] controls;
    /// <summary>
    /// -1 means no page is selected, and CurControl then returns null.
    /// </summary>
    private int index = -1;
    private byte start_tab;

    public TabControl CurControl
    {
        get
        {
            if (index != -1)
                return controls[index];
            return null;
        }
    }

    public TabControl[] Controls
    {
        get { return controls; }
    }

    public byte StartTab
    {
        set { start_tab = value; }
    }

    private void Awake()
    {
        strip.ControlShown += ControlShown;
        strip.ControlHidden += ControlHidden;

        Wake();
    }

    private void Wake()
    {
		if (containTabControl)
		{
			controls = new TabControl[strip.TabPages.Controls.Count];
			for (int i = 0, max = strip.TabPages.Controls.Count; i < max; ++i)
			{
				dfControl control = strip.TabPages.Controls[i];
				int zorder = control.ZOrder;
				TabControl controller = control.GetComponent<TabControl>();
				// Stored by ZOrder rather than child position. ChangeIndex indexes this array
				// directly with the strip's selected index.
				controls[zorder] = controller;
				controller.Wake();
			}
			strip.SelectedIndexChanged += ChangeIndex;
		}
    }

    private void ChangeIndex(object control, int index)
    {
        if (this.index != -1 && this.index != index)
            controls[this.index].Unselect();
        this.index = index;

        controls[index].Select();
    }

    public void OnVisible()
    {
        ControlShown(null, true);
    }

    private void ControlShown(object control, bool visible)
    {
		if (containTabControl)
		{
			for (int i = 0, max = controls.Length; i < max; ++i)
				controls[i].Init();
		}
        SelectTab();
    }

    private void ControlHidden(object control, bool visible)
    {
        if (index != -1 && containTabControl)
        {
            controls[index].Unselect();
            if (containTabControl)
            {
                for (int i = 0, max = controls.Length; i < max; ++i)
                    controls[i].Clear();
            }
            index = -1;
        }
    }

    private void SelectTab()
    {
        int old_index = index;
        // index is set before the strip changes, so a ChangeIndex for start_tab finds it already
        // current and unselects nothing. If the strip already shows start_tab, Select is called
        // directly unless it was already current.
        index = start_tab;
		if (containTabControl)
		{
			if (strip.SelectedIndex != start_tab)
			{
				strip.SelectedIndex = start_tab;
			}
			else if (old_index != start_tab)
			{
				controls[start_tab].Select();
			}
		}
		else
		{
			if (strip.SelectedIndex != start_tab)
				strip.SelectedIndex = start_tab;
		}
    }
}
