/*
 * Displays the selected skill's icon, localized name and description, or blanks them when no skill
 * is selected. SetData, SelectSkill and Clear each store their input and then redraw through
 * SetInformation.
 */
using UnityEngine;

namespace BM
{
	//@brief 선택한 스킬의 정보 패널
	public class SkillInformation : MonoBehaviour
	{
		public dfSprite skill_icon;
		public dfLabel skill_name;
		public dfLabel skill_contents;

		private SecureSDataSkill skill = null;
		private object data = null;

		public void Init()
		{
			this.Clear();
		}

		public void Clear()
		{
			this.skill = null;
			this.data = null;
			this.SetInformation();
		}

		//@brief 스킬을 가진 아이템 (InventoryData, SecureSDataItem, WearItemData 목록)
		public void SetData<T>(T data)
		{
			this.data = data;
			this.SetInformation();
		}

		public void SelectSkill(SecureSDataSkill skill)
		{
			this.skill = skill;
			this.SetInformation();
		}

		public void SetInformation()
		{
			bool visible = this.skill != null;
			if (this.skill_icon != null)
			{
				this.skill_icon.IsVisible = visible;
				if (visible)
					this.skill_icon.SpriteName = this.skill.Type.ToString();
			}
			if (this.skill_name != null)
			{
				this.skill_name.Text = visible ? Util.LocalizedNameString(this.skill.Type.ToString()) : string.Empty;
			}
			if (this.skill_contents != null)
			{
				// The description key is the skill type joined with its grade cast to an int.
				this.skill_contents.Text = visible ? Util.LocalizedContentsString(Util.AppendString(this.skill.Type, (int)this.skill.Grade)) : string.Empty;
			}
		}
	}
}
