/*
 * Runs the camp screen panels for enchanting shards into an item's sockets, selling a stack,
 * upgrading with stones and showing a crafted item. EnchantConfirm needs Init before
 * SetEnchantData, because Init loads the item data and the skill row prefab. After every socket
 * request, the server's returned item flows back into SetEnchantData, which rebuilds the slots and
 * the skill totals. SellConfirm keeps a count that wraps and the matching price, and SellCounter
 * repeats its step while a button is held. UpgradeConfirm keeps a count for each selected stone,
 * previews the item the summed exp would reach, and then submits the request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using BMNet;

	/// <summary>
	/// Keeps the item being enchanted across server round trips; target_slot and target_shard carry
	/// a preserve choice from PreserveShard to ConfirmPreserveShard while the popup is open.
	/// </summary>
	public class EnchantConfirm: MonoBehaviour
	{
		public dfSprite target_icon;
		public dfLabel target_name;
		public dfScrollPanel skill_list;

		public dfPanel [] slots;

		/// <summary>
		/// Replaced by each SetEnchantData call, so socket lookups in AddShard, RemoveShard and
		/// PreserveShard see the latest server state.
		/// </summary>
		private InventoryData target_item = null;
		private byte target_slot = 0;
		private int target_shard = 0;
		
		/// <summary>
		/// Set only in Init, so the icon, name, socket count and category come from the item passed
		/// to Init, not from later SetEnchantData arguments.
		/// </summary>
		private SecureSDataItem target_data = null;
		private EnchantShardTabControl curtab = null;
		private GameObject skill_prefab = null;

		public void Init(InventoryData target)
		{
			target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);
			skill_prefab = ResourcesMgr.LoadResource("UI/Camp/SkillPoint") as GameObject;
		}

		public void SetTabControl(EnchantShardTabControl tab)
		{
			curtab = tab;
		}

		/// <summary>
		/// Rebuilds the whole panel: resets the tab, clears old skill rows, redraws up to three
		/// socket slots, then redraws the summed skill points.
		/// </summary>
		public void SetEnchantData(InventoryData target)
		{
			if(curtab != null)
			{
				curtab.Reset();
			}

			// Without this, every refresh after a server callback would add a second set of rows
			// to the list.
			Util.AllRemoveChildControl(skill_list);
			this.target_item = target;

			target_icon.SpriteName = target_data.IconName;
			target_name.Text = Util.LocalizedNameString(target_data.Index.ToString());

			// Active
			for(int i=0; i<3; i++)
			{
				// Slots beyond MaxGemSocket are hidden; for example, MaxGemSocket 2 shows slots 0
				// and 1 and hides slot 2. The slots array needs at least three entries.
				if(i < target_data.MaxGemSocket)
				{
					var slot = slots[i];
					slot.IsVisible = true;

					int shard = 0;
					// Array position i maps to socket field i+1; a socket value of 0 means the
					// socket is empty, and then shard_data stays null.
					switch(i)
					{
					case 0:	shard = target_item.item_socket1; break;
					case 1:	shard = target_item.item_socket2; break;
					case 2:	shard = target_item.item_socket3; break;
					}

					SecureSDataItem shard_data = null;
					if(shard != 0)
					{
						shard_data = SystemDataMgr.Instance.ItemMgr.Find(shard);
					}

					// Children are told apart by exact type or by name: buttons hide on an empty
					// socket, the button named Preserve shows a gem cost equal to the shard's
					// grade, the label shows the shard name or EMPTYSLOT, and SlotIcon shows the
					// shard icon.
					var count = slot.Controls.Count;
					for(int j=0; j<count; j++)
					{
						var control = slot.Controls[j];

						if(control.GetType() == typeof(dfButton))
						{
							if(shard == 0)
							{
								control.IsVisible = false;
							}
							else
							{
								control.IsVisible = true;
								if(control.name.Equals("Preserve"))
								{
									var label = control.GetComponentInChildren<dfLabel>();
									label.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), shard_data.Grade);
								}
							}
						}
						else if(control.GetType() == typeof(dfLabel))
						{
							var label = control as dfLabel;
							if(shard == 0)
							{
								label.Text = Util.LocalizedNameString("EMPTYSLOT");
							}
							else
							{
								label.Text = Util.LocalizedNameString(shard.ToString());
							}
						}
						else if(control.name.Equals("SlotIcon"))
						{
							var icon = control as dfSprite;
							if(shard == 0)
							{
								icon.SpriteName = string.Empty;
							}
							else
							{
								icon.SpriteName = shard_data.IconName;
							}
						}
					}
				}
				else
				{
					slots[i].IsVisible = false;
				}
			}

			// Active Skill
			Dictionary<SkillType, int> skill_point = new Dictionary<SkillType, int>();
			var equiped_items = Player.Instance.InvenMgr.GetEquippedItems();
			for(int i=0, count=equiped_items.Count; i<count; i++)
			{
				InventoryData item = equiped_items[i];
				SecureSDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
				// An equipped item in the same place as the target (both weapons, or the same
				// Type) contributes the target's points instead, which shows the totals as if the
				// target were worn there.
				if((target_data.Category == ItemCategory.Weapon && item_data.Category == ItemCategory.Weapon) || target_data.Type == item_data.Type)
				{
					AbilityCalculator.GetSkillPoint(target_item, ref skill_point);
				}
				else
				{
					AbilityCalculator.GetSkillPoint(item, ref skill_point);
				}
			}

			// Each summed skill becomes one row built from the SkillPoint prefab.
			foreach(var point in skill_point)
			{
				var prefab = skill_list.AddPrefab(skill_prefab);

				var count = prefab.Controls.Count;
				for(int i=0; i<count; i++)
				{
					var control = prefab.Controls[i];
					switch(control.name)
					{
					case "Icon":
						var icon = control as dfSprite;
						icon.SpriteName = point.Key.ToString();

						// Below 30 points the icon is greyed and the tooltip is the bare skill;
						// 30–59 gives tier 1, 60–99 tier 2, and 100 or more tier 3. For example,
						// 75 gives a white icon and the skill with 2.
						if(point.Value >= 30)
						{
							icon.Color = Color.white;
							if(point.Value >= 100)
							{
								icon.Tooltip = Util.AppendString(point.Key, 3);
							}
							else if(point.Value >= 60)
							{
								icon.Tooltip = Util.AppendString(point.Key, 2);
							}
							else if(point.Value >= 30)
							{
								icon.Tooltip = Util.AppendString(point.Key, 1);
							}
						}
						else
						{
							icon.Color = new Color32(50, 50, 50, 255);
							icon.Tooltip = point.Key.ToString();
						}

						break;
					case "Name":
						var name = control as dfLabel;
						// A SkillType.None entry shows as an empty slot with no number.
						if(!point.Key.Equals(SkillType.None))
						{
							name.Text = Util.LocalizedNameString(point.Key.ToString());
						}
						else
						{
							name.Text = Util.LocalizedNameString("EMPTYSLOT");
						}
						break;
					case "Ability":
						var value = control as dfLabel;
						if(!point.Key.Equals(SkillType.None))
						{
							value.Text = point.Value.ToString();
						}
						else
						{
							value.Text = string.Empty;
						}
						break;
					case "Lock":
						control.IsVisible = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// The shard is taken as an InventoryData; its BuyPrice in gold must be covered, then it
		/// goes into the lowest empty socket within MaxGemSocket. If every allowed socket is
		/// filled, no request is sent.
		/// </summary>
		public void AddShard<T>(T shard)
		{
			var target = shard as InventoryData;
			// This local shadows the field, which is why the socket checks below use
			// this.target_data.
			var target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);
			if(Player.Instance.Gold < target_data.BuyPrice)
			{
				var popup = PopupMgr.AddPopup(PopupType.ONE);
				popup.SetData("SHORTAGEGOLD");
			}
			else
			{
				if(this.target_data.MaxGemSocket >= 1 && target_item.item_socket1 == 0)
				{
					WebController.Instance.AddShard(target_item, target.inven_sn, target.item_index, 1, OnAddShard);
				}
				else if(this.target_data.MaxGemSocket >= 2 && target_item.item_socket2 == 0)
				{
					WebController.Instance.AddShard(target_item, target.inven_sn, target.item_index, 2, OnAddShard);
				}
				else if(this.target_data.MaxGemSocket >= 3 && target_item.item_socket3 == 0)
				{
					WebController.Instance.AddShard(target_item, target.inven_sn, target.item_index, 3, OnAddShard);
				}
			}
		}

		/// <summary>
		/// Takes the socket number 1–3; any other value sends shard 0. The false flag separates a
		/// plain removal from the preserve path, which passes true.
		/// </summary>
		private void RemoveShard(byte slot)
		{
			int shard = 0;

			if(slot == 1)
			{
				shard = target_item.item_socket1;
			}
			else if(slot == 2)
			{
				shard = target_item.item_socket2;
			}
			else if(slot == 3)
			{
				shard = target_item.item_socket3;
			}

			WebController.Instance.RemoveShard(target_item, false, shard, slot, OnRemoveShard);
		}

		/// <summary>
		/// Preserving costs gems equal to the shard's grade. The gem check runs before the popup,
		/// and the slot is stored so the confirm callback knows what to send.
		/// </summary>
		private void PreserveShard(byte slot)
		{
			if(slot == 1)
			{
				target_shard = target_item.item_socket1;
			}
			else if(slot == 2)
			{
				target_shard = target_item.item_socket2;
			}
			else if(slot == 3)
			{
				target_shard = target_item.item_socket3;
			}

			var shard_data = SystemDataMgr.Instance.ItemMgr.Find(target_shard);
			if(Player.Instance.Gem < shard_data.Grade)
			{
				var popup = PopupMgr.AddPopup(PopupType.ONE);
				popup.SetData("SHORTAGEGEM");
			}
			else
			{
				target_slot = slot;

				string[] contents = new string[] {Util.LocalizedNameString("PRESERVESHARD"), string.Format(Util.LocalizedContentsString("PRESERVESHARD"), Util.LocalizedNameString(shard_data.Index.ToString())), Util.AppendString(Util.SpriteMarkup("Icon_Gem"), shard_data.Grade)};
				var popup = PopupMgr.AddPopup(PopupType.USEGEM, ConfirmPreserveShard);
				popup.SetData(contents);
			}
		}

		/// <summary>
		/// Closing the popup without OK sends nothing, and target_slot keeps its last value.
		/// </summary>
		private void ConfirmPreserveShard(bool is_ok)
		{
			if(is_ok)
			{
				WebController.Instance.RemoveShard(target_item, true, target_shard, target_slot, OnPreserveShard);
			}
		}

		/// <summary>
		/// A null response redraws from the item already held. Otherwise player data is refreshed
		/// first and the panel is rebuilt from the item the server returned.
		/// </summary>
		private void OnAddShard<T>(T data)
		{
			if(data == null)
			{
				SetEnchantData(target_item);
			}
			else
			{
                CampMgr.Instance.SetPlayerData();
			    var result = data as Res_ItemEnchantReg;
				SetEnchantData(result.remain_item);
			}
		}

		private void OnRemoveShard<T>(T data)
		{
			if(data == null)
			{
				SetEnchantData(target_item);
			}
			else
			{
                CampMgr.Instance.SetPlayerData();
				var result = data as Res_ItemEnchantDel;
				SetEnchantData(result.remain_item);
			}
		}

		private void OnPreserveShard<T>(T data)
		{
			if(data == null)
			{
				SetEnchantData(target_item);
			}
			else
			{
                CampMgr.Instance.SetPlayerData();
				var result = data as Res_ItemEnchantDel;
				SetEnchantData(result.remain_item);
			}
		}

		/// <summary>
		/// Button handlers use 1-based slot numbers, matching the item_socket1–3 fields.
		/// </summary>
		public void RemoveSlot1()
		{
			RemoveShard(1);
		}

		public void RemoveSlot2()
		{
			RemoveShard(2);
		}

		public void RemoveSlot3()
		{
			RemoveShard(3);
		}

		public void PreserveSlot1()
		{
			PreserveShard(1);
		}

		public void PreserveSlot2()
		{
			PreserveShard(2);
		}

		public void PreserveSlot3()
		{
			PreserveShard(3);
		}

		/// <summary>
		/// Only the tab reference and skill rows are dropped; target_item and target_data stay
		/// until the next Init or SetEnchantData.
		/// </summary>
		public void Clear()
		{
			curtab = null;
			Util.AllRemoveChildControl(skill_list);
		}
	}

	/// <summary>
	/// Shows one crafted item's card, name and description, and plays the rotation tween and the
	/// making sound together.
	/// </summary>
	public class ManufactureReward: MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel item_name;
		public dfSprite item_back;
		public dfSprite item_icon;
		public dfLabel item_description;

		public dfTweenVector3 rotate;

		public void Set(SecureSDataItem item)
		{
			panel.IsVisible = true;

			item_back.SpriteName = Util.GetItemGradeIcon(item.Grade);
			item_icon.SpriteName = item.IconName;

			item_name.Text = Util.LocalizedNameString(item.Index.ToString());
			item_description.Text = Util.LocalizedContentsString(item.Index.ToString());

			rotate.Play();
			AudioController.Play("UI_MAKING");
		}

		public void Close()
		{
			Clear();
		}

		/// <summary>
		/// The tween is reset and then stopped before hiding, so the next Set plays the rotation
		/// from its start values.
		/// </summary>
		public void Clear()
		{
			rotate.Reset();
			rotate.Stop();
			panel.IsVisible = false;
		}
	}

	/// <summary>
	/// sell_count stays between 1 and the stack's item_count and survives SetSellData calls until
	/// Clear sets it back to 1.
	/// </summary>
	public class SellConfirm: MonoBehaviour
	{
		public dfSprite target_icon;
		public dfLabel target_name;
		public dfLabel count;
		public dfLabel price;

		private InventoryData target_item = null;
		private SecureSDataItem target_data = null;
		private int sell_count = 1;

		public void SetSellData(InventoryData target)
		{
			target_item = target;
			target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);

			target_icon.SpriteName = target_data.IconName;
			target_name.Text = Util.LocalizedNameString(target_data.Index.ToString());
			count.Text = Util.AppendString(sell_count, " / ", target_item.item_count);
			// Shows the single-unit SellPrice; UpCount and DownCount multiply it by sell_count.
			price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(target_data.SellPrice));
		}

		/// <summary>
		/// Wraps around: at 5 of 5 the next step goes to 1, and the price becomes SellPrice ×
		/// sell_count.
		/// </summary>
		public void UpCount()
		{
			if(sell_count < target_item.item_count)
			{
				++sell_count;
			}
			else
			{
				sell_count = 1;
			}

			count.Text = Util.AppendString(sell_count, " / ", target_item.item_count);
			price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(target_data.SellPrice * sell_count));
		}

		/// <summary>
		/// Wraps the other way: below 1 it jumps to the full stack count.
		/// </summary>
		public void DownCount()
		{
			if(sell_count > 1)
			{
				--sell_count;
			}
			else
			{
				sell_count = target_item.item_count;
			}

			count.Text = Util.AppendString(sell_count, " / ", target_item.item_count);
			price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(target_data.SellPrice * sell_count));
		}

		public void SellItem()
		{
			WebController.Instance.SellItem(target_item, sell_count, OnSellItem);
		}

		/// <summary>
		/// The response is not read; player data is refreshed and the Barracks section closes the
		/// sell panel.
		/// </summary>
		private void OnSellItem<T>(T data)
		{
            CampMgr.Instance.SetPlayerData();
			var section = CampMgr.Instance.CurSection as Barracks;
			section.CloseSell();
		}

		public void Clear()
		{
			sell_count = 1;
		}
	}

	/// <summary>
	/// A press starts repeating Select after 0.5 s, then every 0.1 s; release fires one more Select
	/// and cancels. A quick click steps once, and holding about one second steps about seven times.
	/// </summary>
	public class SellCounter : MonoBehaviour
	{
		public SellConfirm sell = null;
		public bool up = true;

		void Awake()
		{
			var control = GetComponent<dfControl>();
			control.MouseDown += OnMouseDown;
			control.MouseEnd += OnMouseUp;
		}

		private void OnMouseUp(dfControl sender, dfMouseEventArgs args)
		{
			Select();
			CancelInvoke();
		}

		private void OnMouseDown(dfControl sender, dfMouseEventArgs args)
		{
			// Invoked by method name, so renaming Select stops the repeat silently.
			InvokeRepeating("Select", 0.5f, 0.1f);
		}

		private void Select()
		{
			if(up)
			{
				sell.UpCount();
			}
			else
			{
				sell.DownCount();
			}
		}
	}

	public class UpgradeConfirm: MonoBehaviour
	{
		public dfSprite target_back = null;
		public dfSprite target_icon = null;
		public dfLabel target_name = null;
		public ItemInformation item_info = null;

		public dfSprite result_back = null;
		public dfSprite result_icon = null;
		public dfLabel result_name = null;
		public dfProgressBar progress = null;
		public dfScrollPanel materials = null;
		public dfLabel price = null;

		private InventoryData target_item = null;
		private SecureSDataItem target_data = null;

		private List<InventoryData> own_materials = new List<InventoryData>();
		/// <summary>
		/// Maps each chosen stone stack to the number of units selected from it; a stack with zero
		/// units is removed, never stored as 0.
		/// </summary>
		private Dictionary<InventoryData, int> upgrade_stones = new Dictionary<InventoryData, int>();
		/// <summary>
		/// Every selector widget across all rows, kept so AutoSelect can push its choices back into
		/// the UI.
		/// </summary>
		private List<UpgradeStoneSelect> stone_selector = new List<UpgradeStoneSelect>();

		/// <summary>
		/// max_upgrade blocks adding stones once the preview reaches the last step; next_level
		/// records that the preview crosses at least one step, which decides whether a reward is
		/// shown.
		/// </summary>
		private bool max_upgrade = false;
		private bool next_level = false;

		public void SetUpgradeData(InventoryData target)
		{
			next_level = false;
			target_item = target;
			target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);

			// UpgradeIndex 0 marks an item with no further upgrade step.
			if(target_data.UpgradeIndex == 0)
			{
				max_upgrade = true;
			}

			var back = Util.GetItemGradeIcon(target_data.Grade);
			target_back.SpriteName = back;
			result_back.SpriteName = back;

			target_icon.SpriteName = target_data.IconName;
			target_name.Text = Util.LocalizedNameString(target_data.Index.ToString());

			result_icon.SpriteName = target_data.IconName;
			result_name.Text = Util.LocalizedNameString(target_data.Index.ToString());
			result_name.Color = Color.white;

			if(target_data.UpgradeIndex != 0)
			{
				// Fill is exp toward the next step; for example, 30 of 120 gives 0.25.
				progress.Value = (float)target.item_exp / (float)target_data.UpgradeExp;
			}
			else
			{
				progress.Value = 1.0f;
			}

			price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), 0);

			var prefab = ResourcesMgr.LoadResource("UI/Camp/UpgradeItem") as GameObject;
			// Only weapons and armor load stones; for any other category own_materials keeps
			// whatever it held, empty after Clear.
			if(target_data.Category == ItemCategory.Weapon)
			{
				own_materials = Player.Instance.InvenMgr.GetOwnItemsByType(ItemType.WeaponUpgrade);
			}
			else if(target_data.Category == ItemCategory.Armor)
			{
				own_materials = Player.Instance.InvenMgr.GetOwnItemsByType(ItemType.ArmorUpgrade);
			}
			// The negated compare sorts by grade, highest first, so AutoSelect uses higher-grade
			// stones before lower ones.
			own_materials.Sort((InventoryData x, InventoryData y)=>
				{
					var x_data = SystemDataMgr.Instance.ItemMgr.Find(x.item_index);
					var y_data = SystemDataMgr.Instance.ItemMgr.Find(y.item_index);
					return -x_data.Grade.CompareTo(y_data.Grade);
				});

			for(var i=0; i<own_materials.Count; i++)
			{
				var material = own_materials[i];
				var item = SystemDataMgr.Instance.ItemMgr.Find(material.item_index);

				var element = materials.AddPrefab(prefab);
				var count = element.Controls.Count;
				for(int j=0; j<count; j++)
				{
					var control = element.Controls[j];
					switch(control.name)
					{
					case "ItemName":
						var name = control as dfLabel;
						name.Text = Util.LocalizedNameString(material.item_index.ToString());
						break;
					case "Icon":
						var icon = control as dfSprite;
						icon.SpriteName = item.IconName;
						break;
					case "IconBack":
						var icon_back = control as dfSprite;
						icon_back.SpriteName = Util.GetItemGradeIcon(item.Grade);
						break;
					}
				}

				// Each selector gets its stack and the use and unuse callbacks, whose return value
				// is the count it should show.
				var selector_list = element.GetComponentsInChildren<UpgradeStoneSelect>();
				stone_selector.AddRange(selector_list);
				foreach(var stone_selector in selector_list)
				{
					stone_selector.SetSelect(material, this.UseUpgrade, this.UnuseUpgrade);
				}
			}

			item_info.Init();
			item_info.SetInformation(target);
		}

		/// <summary>
		/// exp is only the selected stones' total; CheckUpgrade adds the item's own exp. The
		/// preview copies the sockets onto the predicted item index for the info panel.
		/// </summary>
		public void SetPreview(int exp, int price)
		{
			SecureSDataItem upgrade_item = null;
			var progress = CheckUpgrade(exp, out upgrade_item);

			result_back.SpriteName = Util.GetItemGradeIcon(upgrade_item.Grade);
			result_icon.SpriteName = upgrade_item.IconName;
			result_name.Text = Util.LocalizedNameString(upgrade_item.Index.ToString());
			this.progress.Value = progress;
			this.price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(price));

			if(price > Player.Instance.Gold)
			{
				this.price.Color = Color.red;
			}
			else
			{
				this.price.Color = Color.white;
			}

			InventoryData preview = new InventoryData();
			preview.item_index = upgrade_item.Index;
			preview.inven_sn = target_item.inven_sn;
			preview.item_socket1 = target_item.item_socket1;
			preview.item_socket2 = target_item.item_socket2;
			preview.item_socket3 = target_item.item_socket3;
			item_info.SetInformation(preview);
		}

		/// <summary>
		/// Walks the upgrade chain, taking each step's UpgradeExp off the total. Example: own 50
		/// plus stones 300 is 350; the first step costs 100, leaving 250; the next costs 200,
		/// leaving 50; a third step needing 400 gives 0.125. Reaching a step with UpgradeIndex 0
		/// returns 1.0 and sets max_upgrade.
		/// </summary>
		private float CheckUpgrade(int exp, out SecureSDataItem upgrade_item)
		{
			upgrade_item = target_data;
			int own_exp = target_item.item_exp;

			exp += own_exp;
			// Both flags are recomputed on every call, so they always describe the most recent
			// preview.
			max_upgrade = false;
			next_level = false;
			while(upgrade_item.UpgradeExp <= exp)
			{
				if(upgrade_item.UpgradeIndex == 0)
				{
					max_upgrade = true;
					return 1.0f;
				}

				exp -= upgrade_item.UpgradeExp;
				upgrade_item = SystemDataMgr.Instance.ItemMgr.Find(upgrade_item.UpgradeIndex);
				next_level = true;
			}

			return (float)exp / (float)upgrade_item.UpgradeExp;
		}

		/// <summary>
		/// Each selected unit adds its stone's UpgradeExp and costs its BuyPrice; for example, 3
		/// units worth 40 exp and 100 gold give 120 exp and 300 gold.
		/// </summary>
		private void GetUpgradeData(out int exp, out int price)
		{
			exp = 0;
			price = 0;

			foreach(var data in upgrade_stones)
			{
				var item_data = SystemDataMgr.Instance.ItemMgr.Find(data.Key.item_index);
				exp += item_data.UpgradeExp * data.Value;
				price += item_data.BuyPrice * data.Value;
			}
		}

		/// <summary>
		/// Adds one unit if the item is not at max and more of that stone are owned, then refreshes
		/// the preview. The count returned is unchanged when the add is refused.
		/// </summary>
		public int UseUpgrade(InventoryData upgrade_stone)
		{
			int count = 0;
			if(upgrade_stones.TryGetValue(upgrade_stone, out count))
			{
				// The cap is the owned count for the stone's item_index.
				if(max_upgrade || Player.Instance.InvenMgr.GetOwnItemCount(upgrade_stone.item_index) <= count)
				{
					return count;
				}

				upgrade_stones[upgrade_stone] = ++count;
			}
			else
			{
				if(max_upgrade || Player.Instance.InvenMgr.GetOwnItemsByIndex(upgrade_stone.item_index).Count == 0)
				{
					return count;
				}

				upgrade_stones.Add(upgrade_stone, ++count);
			}

			int exp = 0;
			int price = 0;
			GetUpgradeData(out exp, out price);
			SetPreview(exp, price);

			return count;
		}

		/// <summary>
		/// Takes one unit off and drops the entry at zero, so GetUpgradeData and StartUpgrade skip
		/// it. Returns 0 when the stone was not selected.
		/// </summary>
		public int UnuseUpgrade(InventoryData upgrade_stone)
		{
			int count = 0;
			if(upgrade_stones.TryGetValue(upgrade_stone, out count))
			{
				--count;
				if(count == 0)
				{
					upgrade_stones.Remove(upgrade_stone);
				}
				else
				{
					upgrade_stones[upgrade_stone] = count;
				}
			}
			else
			{
				return 0;
			}

			int exp = 0;
			int price = 0;
			GetUpgradeData(out exp, out price);
			SetPreview(exp, price);

			return count;
		}

		/// <summary>
		/// Greedy fill from the highest grade: units are added one at a time until a stack runs
		/// out, the gold total is exceeded, the preview item changes from the current one, or max
		/// is reached. Then the preview and every selector are updated.
		/// </summary>
		public void AutoSelect()
		{
			int exp = 0;
			int price = 0;
			GetUpgradeData(out exp, out price);

			SecureSDataItem temp = null;
			SecureSDataItem before = null;
			CheckUpgrade(exp, out before);
			bool stop = false;
			for(int i=0, count=own_materials.Count; i<count; i++)
			{
				var material = own_materials[i];
				if(max_upgrade || stop)
				{
					break;
				}

				int num = 0;
				// A stack whose whole count is already selected is skipped.
				if(upgrade_stones.TryGetValue(material, out num) && num == material.item_count)
				{
					continue;
				}

				while(num < material.item_count)
				{
					if(max_upgrade)
					{
						break;
					}

					if(upgrade_stones.ContainsKey(material))
					{
						upgrade_stones[material] = ++num;
					}
					else
					{
						upgrade_stones.Add(material, ++num);
					}
					GetUpgradeData(out exp, out price);

					// The unit just added is undone, so the total stays affordable, and the loop
					// stops for all stacks.
					if(price > Player.Instance.Gold) // 가격 체크
					{
						var count2 = upgrade_stones[material];
						if(count2 > 1)
						{
							upgrade_stones[material] = --count2;
						}
						else
						{
							upgrade_stones.Remove(material);
						}
						GetUpgradeData(out exp, out price);
						CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
						stop = true;
						break;
					}

					CheckUpgrade(exp, out temp);
					// The unit that caused the step change is kept, so selection stops at the
					// first new step.
					if(temp.Index != before.Index) // 강화단계가 오르는지 체크
					{
						stop = true;
						break;
					}
				}
			}

			SetPreview(exp, price);
			for(int i=0, count=stone_selector.Count; i<count; i++)
			{
				var selector = stone_selector[i];
				selector.AutoSelect(upgrade_stones);
			}
		}

		/// <summary>
		/// Builds the request from each selected stack and its count. The gold total is recomputed
		/// here before sending, and an empty selection only shows a toast.
		/// </summary>
		public void StartUpgrade()
		{
			if(upgrade_stones.Count > 0)
			{
				// gold 소비량 체크
				int price = 0;
				var list = new List<ItemData>();
				foreach(var stone in upgrade_stones)
				{
					ItemData item = new ItemData();
					item.inven_sn = stone.Key.inven_sn;
					item.item_index = stone.Key.item_index;
					item.item_count = stone.Value;
					list.Add(item);

					var material_data = SystemDataMgr.Instance.ItemMgr.Find(stone.Key.item_index);
					price += material_data.BuyPrice * stone.Value;
				}

				if(Player.Instance.Gold < price)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
				}
				else
				{
					WebController.Instance.ItemUpgrade(target_item, list, OnStartUpgrade);
				}
			}
			else
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOTSELECTEDUPGRADESTONE"));
			}
		}

		/// <summary>
		/// The FIRSTUPGRADE flag is saved as false. The reward view depends on next_level from the
		/// last preview, not on anything the response reports.
		/// </summary>
		private void OnStartUpgrade<T>(T data)
		{
			var result = data as Res_ItemUpgrade;
			CampMgr.Instance.SetPlayerData();
			SaveDataMgr.WriteUserData<bool>(SaveDataMgr.UserDataKey.FIRSTUPGRADE.ToString(), false);
            SaveDataMgr.SaveUserData();
			var section = CampMgr.Instance.CurSection as Barracks;
			section.CloseUpgrade();
			if(next_level)
			{
				section.ViewReward(result.before_item, result.upgrade_item);
			}
		}

		/// <summary>
		/// Emptying the lists and rows lets the next SetUpgradeData start fresh; without this,
		/// stones and selectors from an earlier item would remain.
		/// </summary>
		public void Clear()
		{
			max_upgrade = false;
			upgrade_stones.Clear();
			own_materials.Clear();
			stone_selector.Clear();
			Util.AllRemoveChildControl(materials);
			item_info.Clear();
		}
	}
