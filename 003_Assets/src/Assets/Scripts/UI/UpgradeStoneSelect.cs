/*
 * Counter for one upgrade stone: a tap changes the count once and holding repeats it, adding or
 * removing through the callbacks given to SetSelect, which must run first since Select and
 * SetCount use the stone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BMNet;

public class UpgradeStoneSelect : MonoBehaviour {
	public dfLabel count;

	private InventoryData stone;
	private Func<InventoryData, int> use_stone, unuse_stone;
	private int use_count = 0;
	public bool use = true;

	private void Awake() {
		dfControl obj = this.GetComponent<dfControl>();

		obj.MouseDown += this.OnMouseDown;
		obj.MouseEnd += this.OnMouseUp;
	}

	private void OnMouseUp(dfControl sender, dfMouseEventArgs args) {
		this.CancelInvoke();
		this.Select();
	}

	/// <summary>
	/// Holding calls Select after 0.5 s and then every 0.1 s; release cancels it and calls Select
	/// once more, so a one-second hold gives about six repeats plus one.
	/// </summary>
	private void OnMouseDown(dfControl sender, dfMouseEventArgs args) {
		this.InvokeRepeating("Select", 0.5f, 0.1f);
	}

	private void Select() {
		if(this.use) {
			this.use_count = this.use_stone(this.stone);
		}
		else {
			this.use_count = this.unuse_stone(this.stone);
		}
		this.SetCount();
	}

	public void SetSelect(InventoryData item, Func<InventoryData, int> use, Func<InventoryData, int> unuse) {
		this.stone = item;
		this.use_stone = use;
		this.unuse_stone = unuse;
		this.use_count = 0;
		this.SetCount();
	}

	private void SetCount() {
		int own_count = Player.Instance.InvenMgr.GetOwnItemCount(this.stone.item_index);

		this.count.Text = Util.AppendString(this.use_count, " / ", own_count);
	}

	public void AutoSelect(Dictionary<InventoryData, int> stones) {
		// A stone missing from stones gets a count of 0, since TryGetValue writes the default.
		stones.TryGetValue(this.stone, out this.use_count);
		this.SetCount();
	}
}
