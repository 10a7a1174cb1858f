/*
 * Shows one item's grade frame, icon, localized name, description and ability values on a dfPanel.
 * SetInformation takes the item index from whichever of four record types it is given and looks
 * the item up in SystemDataMgr's item table. If nothing is found it hides the panel through Reset.
 * Otherwise SetAbility fills each label in values according to its GameObject name. The panel,
 * sprite and label fields are each skipped when unassigned.
 */
using UnityEngine;
using BMNet;

//@brief 선택한 아이템의 정보 패널 (InventoryData, WearItemData, SDataRecipe, SecureSDataItem)
public class ItemInformation : MonoBehaviour {
	public dfPanel panel;
	public dfSprite item_back;
	public dfSprite item_icon;
	public dfLabel item_name;
	public dfLabel item_contents;
	public dfLabel[] values;

	private SecureSDataItem item = null;

	public void Init() {
		this.Reset();
	}

	public void Reset() {
		this.item = null;
		if(this.panel != null) {
			this.panel.IsVisible = false;
		}
	}

	public void Clear() {
		this.Reset();
	}

	public void SetInformation<T>(T data) {
		// Any other data type leaves index 0, which is looked up as it is.
		int index = 0;
		if(data is InventoryData) {
			index = (data as InventoryData).item_index;
		}
		else if(data is WearItemData) {
			index = (data as WearItemData).item_index;
		}
		else if(data is SDataRecipe) {
			index = (data as SDataRecipe).ResultIndex;
		}
		else if(data is SecureSDataItem) {
			index = (data as SecureSDataItem).Index;
		}

		this.item = SystemDataMgr.Instance.ItemMgr.Find(index);
		if(this.item == null) {
			this.Reset();
			return;
		}

		if(this.panel != null) {
			this.panel.IsVisible = true;
		}
		if(this.item_back != null) {
			this.item_back.SpriteName = Util.GetItemGradeIcon(this.item.Grade);
		}
		if(this.item_icon != null) {
			this.item_icon.SpriteName = this.item.IconName;
		}
		if(this.item_name != null) {
			this.item_name.Text = Util.LocalizedNameString(this.item.Index.ToString());
		}
		if(this.item_contents != null) {
			this.item_contents.Text = Util.LocalizedContentsString(this.item.Index.ToString());
		}
		if(this.values != null) {
			this.SetAbility(AbilityCalculator.GetItemAbility(this.item));
		}
	}

	private void SetAbility(SecureAbility ability) {
		for(int length = this.values.Length, i = 0; i < length; i++) {
			dfLabel value = this.values[i];

			// Labels are matched by GameObject name, and labels with other names are left
			// untouched.
			switch(value.name) {
				case "AttackValue":
					value.Text = ability.AttackPower.ToString();
					break;
				case "DefenseValue":
					value.Text = ability.DefensePower.ToString();
					break;
				case "CriticalValue":
					// CriticalRate is truncated to an int before formatting and gets a percent
					// sign appended.
					value.Text = Util.AppendString(Util.ReviseFloatError((int)ability.CriticalRate, 2), '%');
					break;
				case "ElementValue":
					// An item without an element shows a dash; otherwise the label shows the
					// localized element name joined with ElementPower.
					value.Text = this.item.Lookup.ElementType == ElementType.None ? "-" :
						Util.AppendString(Util.LocalizedNameString(this.item.Lookup.ElementType.ToString()), ability.ElementPower);
					break;
				case "AbnormalValue":
					// Abnormal types follow the same rule: a dash for None, otherwise the
					// localized type name joined with AbnormalPower.
					value.Text = this.item.Lookup.AbnormalType == AbnormalType.None ? "-" :
						Util.AppendString(Util.LocalizedNameString(this.item.Lookup.AbnormalType.ToString()), ability.AbnormalPower);
					break;
			}
		}
	}
}
