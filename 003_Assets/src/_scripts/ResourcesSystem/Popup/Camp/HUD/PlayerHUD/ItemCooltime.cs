/*
 * An item cooldown that, when no command is set, takes UsePortion if the parent VirtualItem's item
 * value is 304.
 */
using UnityEngine;

public class ItemCooltime : Cooltime {
	protected override void Start() {
		if (command == Command.None) {
			VirtualItem vItem = transform.parent.GetComponent<VirtualItem>();
			if ((int)vItem.item == 304) {
				command = Command.UsePortion;
			}
		}
		base.Start();
	}
}
