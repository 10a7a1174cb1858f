/*
 * Shows the result of an item upgrade as a before and after comparison: Set looks up both items,
 * fills the header from the upgraded item, then fills the weapon or armor stat labels and the two
 * skill lists before playing a rotation tween and a sound. Stat labels are matched by their
 * GameObject names, and skill rows are prefabs added to before_skill and after_skill, which only
 * Clear removes, so Clear must run between two Set calls.
 */
using UnityEngine;
using System;
using BMNet;

public class UpgradeReward : MonoBehaviour {
	public dfPanel panel;
	public dfLabel item_name;
	public dfSprite item_back;
	public dfSprite item_icon;
	public dfPanel weapon, armor;
	public dfLabel[] before_weapon, after_weapon;
	public dfLabel[] before_armor, after_armor;
	public dfScrollPanel before_skill, after_skill;
	public dfTweenVector3 rotate;

	public void Set(InventoryData before, InventoryData after) {
		SecureSDataItem before_item = SystemDataMgr.Instance.ItemMgr.Find(before.item_index);
		SecureSDataItem after_item = SystemDataMgr.Instance.ItemMgr.Find(after.item_index);

		this.panel.IsVisible = true;
		this.item_back.SpriteName = Util.GetItemGradeIcon(after_item.Grade);
		this.item_icon.SpriteName = after_item.IconName;
		this.item_name.Text = Util.LocalizedNameString(after_item.Index.ToString());

		// Only Weapon and Armor fill the comparison; any other category leaves both panels'
		// visibility and the skill lists as they were.
		switch(after_item.Category) {
			case ItemCategory.Weapon:
				this.weapon.IsVisible = true;
				this.armor.IsVisible = false;

				this.SetWeaponAbility(before_item, this.before_weapon);
				this.SetSkills(before, before_item, this.before_skill);
				this.SetWeaponAbility(after_item, this.after_weapon);
				this.SetSkills(after, after_item, this.after_skill);
				break;
			case ItemCategory.Armor:
				this.weapon.IsVisible = false;
				this.armor.IsVisible = true;

				this.SetArmorAbility(before_item, this.before_armor);
				this.SetSkills(before, before_item, this.before_skill);
				this.SetArmorAbility(after_item, this.after_armor);
				this.SetSkills(after, after_item, this.after_skill);
				break;
		}

		this.rotate.Play();
		AudioController.Play("UI_ENHANCE");
	}

	/// <summary>
	/// Each label in values is filled according to its name, and labels with other names are left
	/// unchanged. Element and abnormal show "-" when the item has none, otherwise the localized
	/// type name followed by the power.
	/// </summary>
	private void SetWeaponAbility(SecureSDataItem item, dfLabel[] values) {
		SecureAbility ability = AbilityCalculator.GetItemAbility(item);

		for(int length = values.Length, i = 0; i < length; i++) {
			dfLabel value = values[i];

			switch(value.name) {
				case "AttackValue":
					value.Text = ability.AttackPower.ToString();
					break;
				case "ElementValue":
					if(item.Lookup.ElementType == ElementType.None) {
						value.Text = "-";
					}
					else {
						value.Text = Util.AppendString(Util.LocalizedNameString(item.Lookup.ElementType.ToString()), ability.ElementPower);
					}
					break;
				case "AbnormalValue":
					if(item.Lookup.AbnormalType == AbnormalType.None) {
						value.Text = "-";
					}
					else {
						value.Text = Util.AppendString(Util.LocalizedNameString(item.Lookup.AbnormalType.ToString()), ability.AbnormalPower);
					}
					break;
				case "CriticalValue":
					// The critical rate is truncated to int before ReviseFloatError, then a
					// percent sign is appended.
					value.Text = Util.AppendString(Util.ReviseFloatError((int)ability.CriticalRate, 2), '%');
					break;
			}
		}
	}

	/// <summary>
	/// Resistances use the same int truncation and percent suffix as the critical rate.
	/// </summary>
	private void SetArmorAbility(SecureSDataItem item, dfLabel[] values) {
		SecureAbility ability = AbilityCalculator.GetItemAbility(item);

		for(int length = values.Length, i = 0; i < length; i++) {
			dfLabel value = values[i];

			switch(value.name) {
				case "DefenseValue":
					value.Text = ability.DefensePower.ToString();
					break;
				case "FireResistValue":
					value.Text = Util.AppendString(Util.ReviseFloatError((int)ability.FireResist, 2), '%');
					break;
				case "WindResistValue":
					value.Text = Util.AppendString(Util.ReviseFloatError((int)ability.WindResist, 2), '%');
					break;
				case "ElectronicResistValue":
					value.Text = Util.AppendString(Util.ReviseFloatError((int)ability.ElectronicResist, 2), '%');
					break;
				case "DarknessResistValue":
					value.Text = Util.AppendString(Util.ReviseFloatError((int)ability.DarknessResist, 2), '%');
					break;
			}
		}
	}
	
	/// <summary>
	/// The first three skill points of the item's lookup unlock by grade: slot 0 always, slot 1
	/// from grade 10 and slot 2 from grade 18, so grade 12 shows slots 0 and 1 when their type is
	/// not None. Each socket below MaxGemSocket then adds the first skill point of its gem; a
	/// socket value of 0 means empty, and socket numbers above 2 read as 0.
	/// </summary>
	private void SetSkills(InventoryData item, SecureSDataItem item_data, dfScrollPanel panel) {
		for(byte i = 0; i < 3; i++) {
			SecureSDataItemLookup.SkillPoint point = item_data.Lookup.SkillPoints[i];

			if(point.Type != SkillType.None) {
				if(i == 0 || (i == 1 && item_data.Grade >= 10) || (i == 2 && item_data.Grade >= 18)) {
					this.AddSkill(point, panel, null);
				}
			}
		}

		for(int i = 0; i < item_data.MaxGemSocket; i++) {
			int gem_index = 0;

			switch(i) {
				case 0:
					gem_index = item.item_socket1;
					break;
				case 1:
					gem_index = item.item_socket2;
					break;
				case 2:
					gem_index = item.item_socket3;
					break;
			}

			if(gem_index != 0) {
				SecureSDataItem shard_data = SystemDataMgr.Instance.ItemMgr.Find(gem_index);
				SecureSDataItemLookup.SkillPoint shard = shard_data.Lookup.SkillPoints[0];

				this.AddSkill(shard, panel, shard_data);
			}
		}
	}

	/// <summary>
	/// Shard decides both prefab and icon: null gives a plain skill row iconed by the skill type
	/// name, otherwise a shard row iconed by the gem; the tooltip is the skill type name either
	/// way.
	/// </summary>
	private void AddSkill(SecureSDataItemLookup.SkillPoint skill, dfScrollPanel panel, SecureSDataItem shard) {
		GameObject prefab = null;

		if(shard == null) {
			prefab = ResourcesMgr.LoadResource("UI/Camp/SkillPoint") as GameObject;
		}
		else {
			prefab = ResourcesMgr.LoadResource("UI/Camp/ShardSkillPoint") as GameObject;
		}

		dfControl item = panel.AddPrefab(prefab);

		for(int length = item.Controls.Count, i = 0; i < length; i++) {
			dfControl target = item.Controls[i];

			switch(target.name) {
				case "Icon":
					dfSprite icon = target as dfSprite;

					if(shard == null) {
						icon.SpriteName = skill.Type.ToString();
					}
					else {
						icon.SpriteName = shard.IconName;
					}
					icon.Tooltip = skill.Type.ToString();
					break;
				case "Name":
					dfLabel name = target as dfLabel;

					name.Text = Util.LocalizedNameString(skill.Type.ToString());
					break;
				case "Ability":
					dfLabel value = target as dfLabel;

					value.Text = skill.Value.ToString();
					break;
				case "Lock":
					target.IsVisible = false;
					break;
				case "Background":
					dfSprite back = target as dfSprite;

					back.SpriteName = "None";
					break;
			}
		}
	}

	public void Close() {
		this.Clear();
	}
	
	/// <summary>
	/// The tween is reset and stopped, the skill rows removed and the panel hidden; Close does
	/// nothing beyond this.
	/// </summary>
	public void Clear() {
		this.rotate.Reset();
		this.rotate.Stop();

		Util.AllRemoveChildControl(this.before_skill);
		Util.AllRemoveChildControl(this.after_skill);
		this.panel.IsVisible = false;
	}
}
