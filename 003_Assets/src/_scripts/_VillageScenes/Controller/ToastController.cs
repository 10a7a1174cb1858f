/*
 * Stacks toast controls inside a panel. AddToast removes the oldest child when there are more than
 * max_line, gives the Toast its lifetime, and lays out all children again. SetAlignment places
 * each child by pivot, then by arrow along the stacking axis.
 */
using UnityEngine;

public class ToastController : MonoBehaviour {
	public enum Arrow {
		UP,
		DOWN,
		LEFT,
		RIGHT,
	}

	public enum Pivot {
		Center,
		Left,
		Right,
		Top,
		Bottom,
	}

	public dfPanel panel;
	public Arrow arrow;
	public Pivot pivot = Pivot.Left;
	public float distance = 45f;
	public int max_line = 3;
	public float alive_time = 5f;

	public void AddToast(dfControl control) {
		GameObject go = control.gameObject;
		// Only one child is removed per call, the one at index 0.
		if (panel.Controls.Count > max_line) {
			RemoveToast(panel.Controls[0]);
		}
		// Toast Setting
		var toast = go.GetComponent<Toast>();
		if (toast != null) {
			toast.Set(this, control, alive_time);
		}
		SetAlignment();
	}

	public void RemoveToast(dfControl control) {
		panel.RemoveControl(control);
		Destroy(control.gameObject);
	}

	public void SetAlignment() {
		dfList<dfControl> controls = panel.Controls;
		for (int i = 0; i < controls.Count; i++) {
			dfControl control = controls[i];
			// A TopLeft pivot makes RelativePosition the control's top-left corner.
			control.Pivot = dfPivotPoint.TopLeft;
			Vector2 pos = Vector2.zero;
			// Pivot sets the cross axis; the arrow below overwrites the axis it stacks along.
			if (pivot == Pivot.Center) {
				pos.x = panel.Width / 2f - control.Width / 2f;
				pos.y = panel.Height / 2f - control.Height / 2f;
			} else if (pivot == Pivot.Left) {
				pos.x = 0;
			} else if (pivot == Pivot.Right) {
				pos.x = panel.Width - control.Width;
			} else if (pivot == Pivot.Top) {
				pos.y = 0;
			} else if (pivot == Pivot.Bottom) {
				pos.y = panel.Height - control.Height;
			}
			// 여기서 방향 재지정
			if (arrow == Arrow.DOWN) {
				// The offset grows as i shrinks: with 3 controls and distance 45, index 0 sits at
				// 135 and index 2 at 45.
				pos.y = distance * (controls.Count - i);
			} else if (arrow == Arrow.UP) {
				// UP mirrors DOWN from the bottom edge: with height 200, count 3 and i 0, y is 200
				// - 135 = 65.
				pos.y = panel.Height - distance * (controls.Count - i);
			} else if (arrow == Arrow.RIGHT) {
				pos.x = distance * (controls.Count - i);
			} else if (arrow == Arrow.LEFT) {
				pos.x = panel.Width - distance * (controls.Count - i);
			}
			control.RelativePosition = pos;
		}
	}

	public void Clear() {
		Util.AllRemoveChildControl(panel);
	}
}
