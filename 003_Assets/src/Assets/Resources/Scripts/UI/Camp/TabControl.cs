/*
 * The base tab page, driven by TabController through Wake, Init, Select, Unselect and Clear. With
 * use_step on, children added through AddControl appear in batches of step_count. scroll_max
 * tracks the extent of the visible children, and scrolling to it reveals the next batch. Unselect
 * removes every child and resets the step state.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabControl : MonoBehaviour
{
    protected dfControl control;

    public bool use_step;
    /// <summary>
    /// The batch size. It must be above zero because max_step divides by it.
    /// </summary>
    public int step_count = 10;
    protected List<dfControl> step_controls = new List<dfControl>();
    private int cur_step = 0;
    private int max_step = 0;
    private float scroll_max = 0;

    public virtual void Wake()
    {
        if (control == null)
            control = GetComponent<dfControl>();

        if (use_step)
        {
            dfScrollPanel panel = control as dfScrollPanel;
            panel.ScrollPositionChanged += OnScroll;
        }
    }

    public virtual void Init()
    {
    }

    public virtual void Select()
    {
        if (use_step)
        {
            cur_step = 1;

            dfScrollPanel panel = control as dfScrollPanel;
            if (panel.FlowDirection == dfScrollPanel.LayoutDirection.Vertical)
            {
                // Subtracts the visible extent (size less scroll padding, plus flow padding) from
                // the accumulated content size, and clamps at zero. The result is the scroll
                // offset that loads the next batch.
                scroll_max -= panel.Height - (panel.ScrollPadding.top + panel.ScrollPadding.bottom) + (panel.FlowPadding.top + panel.FlowPadding.bottom);
            }
            else
            {
                scroll_max -= panel.Width - (panel.ScrollPadding.left + panel.ScrollPadding.right) + (panel.FlowPadding.left + panel.FlowPadding.right);
            }
            scroll_max = Mathf.Max(0.0f, scroll_max);
        }
    }

    protected void AddControl(dfControl child)
    {
        if (use_step)
        {
            // 단계적으로 표시
            step_controls.Add(child);
            // With step_count 10 and 25 controls, max_step is 25/10+1 = 3. The first 10 are
            // visible and 15 stay hidden for later steps.
            max_step = step_controls.Count / step_count + 1;

            if (step_controls.Count > step_count)
            {
                child.IsVisible = false;
            }
            else
            {
                child.IsVisible = true;
                AddStepControl(child);
            }
        }
        else
        {
            child.IsVisible = true;
        }
    }

    // 단계적으로 표시하는 아이템 추가 ( 최대 크기 계산 )
    private void AddStepControl(dfControl child)
    {
        dfScrollPanel panel = control as dfScrollPanel;
        if (panel.FlowDirection == dfScrollPanel.LayoutDirection.Vertical)
        {
            scroll_max += child.Height + panel.FlowPadding.top + panel.FlowPadding.bottom;
        }
        else
        {
            scroll_max += child.Width + panel.FlowPadding.left + panel.FlowPadding.right;
        }
    }

    protected void OnScroll(dfControl control, Vector2 scroll)
    {
        // Once cur_step reaches max_step, scrolling reveals nothing more. Otherwise, reaching
        // scroll_max on the flow axis reveals the next batch.
        if (cur_step < max_step)
        {
            dfScrollPanel panel = control as dfScrollPanel;
            if (panel.FlowDirection == dfScrollPanel.LayoutDirection.Vertical)
            {
                if (scroll_max <= scroll.y)
                {
                    VisibleNextStep();
                }
            }
            else if (panel.FlowDirection == dfScrollPanel.LayoutDirection.Horizontal)
            {
                if (scroll_max <= scroll.x)
                {
                    VisibleNextStep();
                }
            }
        }
    }

    // 단계적으로 표시 실행
    private void VisibleNextStep()
    {
        for (int i = 0; i < step_count; ++i)
        {
            // Step n covers indexes step_count*n up to step_count*n+step_count-1, for example 10
            // through 19 at step 1. Indexes past the end are skipped.
            int index = step_count * cur_step + i;
            if (step_controls.Count > index)
            {
                dfControl child = step_controls[index];
                AddStepControl(child);
                child.IsVisible = true;
            }
        }
        ++cur_step;
    }

    public virtual void Unselect()
    {
        Util.AllRemoveChildControl(control);

        scroll_max = 0;
        cur_step = 0;
        max_step = 0;
        step_controls.Clear();
    }

    public virtual void Clear()
    {
    }

	public virtual void Reset()
	{
		// Remembers how many batches were open, rebuilds through Unselect and Select, then reveals
		// batches until that count is reached again.
		int max_step = cur_step;
		
		Unselect();
		Select();

		while (cur_step < max_step)
			VisibleNextStep();
	}
}
