/*
 * On start, sets the control's sprite from the equipped weapon's item type joined by an underscore
 * to this object's name, then removes itself.
 */
using UnityEngine;
using BMNet;

[AddComponentMenu("Game/HUD/PlayerHUD/WeaponTypeIcon")]
public class WeaponTypeIcon : MonoBehaviour {
	public dfControl control;
	// Use this for initialization
	void Start () {
		// get item type
		if (control == null) {
            control = GetComponent<dfControl>();
        }
		InventoryData data = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
		SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
		dfSprite sp = control as dfSprite;
		dfButton btn = control as dfButton;
		if (sp != null) {
			sp.SpriteName = Util.AppendString(item.Type, '_', name);
		}
		if (btn != null) {
			btn.BackgroundSprite = Util.AppendString(item.Type, '_', name);
		}
		// Only this component is destroyed, so the icon is set once and won't follow later weapon
		// changes.
		Destroy(this);
	}
}
