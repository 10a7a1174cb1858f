/*
 * When the tab strip's visibility changes, selects the tab whose index equals this control's
 * ZOrder. If fields are unassigned, it uses the parent strip and its own dfControl.
 */
using UnityEngine;

public class StartTab : MonoBehaviour
{
    public dfTabstrip tabStrip;

	public dfControl control;

    void Start()
    {
        if (tabStrip == null)
            tabStrip = transform.parent.GetComponent<dfTabstrip>();

		if (control == null)
			control = GetComponent<dfControl>();

		tabStrip.IsVisibleChanged += VisibleChanged;
    }

	private void VisibleChanged(dfControl container, bool isVisible)
	{
		tabStrip.SelectedIndex = control.ZOrder;
	}
}
