/*
 * Shows a confirmation panel for crafting one recipe and sends the craft request.
 * SetManufactureData fills the result header, then SetManufacturePreview draws up to three
 * material slots, and SetMaterialList lists owned equipment that can be picked as an ingredient.
 * Picking a row, buying missing materials through a gem popup, and the craft button's checks all
 * read the shared recipe and selection fields. Clear must run before the panel is filled again,
 * because it empties both the selection map and the listed rows.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class ManufactureConfirm : MonoBehaviour {
	public dfPanel panel;
	public dfSprite target_icon;
	public dfSprite target_back;
	public dfLabel target_name;
	public dfControl[] materials;
	public dfScrollPanel items;
	public dfButton manufacture_btn;
	public dfLabel price;

	/// <summary>
	/// The equipment instance picked in the list; it stays null until SelectMaterial runs, and
	/// Clear resets it.
	/// </summary>
	private InventoryData select_material = null;
	private SDataRecipe cur_recipe;
	/// <summary>
	/// The material row whose Buy button was pressed, kept so ConfirmBuyMaterial knows what to buy
	/// after the popup closes.
	/// </summary>
	private SDataRecipe.Material buy_material;
	/// <summary>
	/// Gets the craft result once the server replies.
	/// </summary>
	private System.Action<Res_ItemManuFacture> Receiver;

	public void SetManufactureData(SDataRecipe recipe, System.Action<Res_ItemManuFacture> receiver) {
		Receiver = receiver;

		panel.IsVisible = true;
		// The button is enabled here, but SetMaterialList turns it off again when the recipe needs
		// a piece of equipment.
		manufacture_btn.IsEnabled = true;

		cur_recipe = recipe;
		SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(cur_recipe.ResultIndex);
		target_icon.SpriteName = data.IconName;
		target_back.SpriteName = Util.GetItemGradeIcon(data.Grade);
		target_name.Text = Util.LocalizedNameString(data.Index.ToString());
		if(data.Category == ItemCategory.Expendable) {
			// Only expendables show a stack size, for example " x5" when ResultCount is 5.
			target_name.Text = Util.AppendString(target_name.Text, " x", cur_recipe.ResultCount);
		}
		price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(cur_recipe.Price));

		SetManufacturePreview();
		SetMaterialList();
	}

	public void ResetManufactureData() {
		Clear();
		// Clear runs first. It empties the controls map and the listed rows, so the refill neither
		// repeats rows nor adds a key that is already in the map.
		SetManufactureData(cur_recipe, Receiver);
	}

	private void SetManufacturePreview() {
		// Each recipe has three material slots, and an Index of 0 marks an empty slot, which is
		// hidden.
		for(int i = 0; i < 3; ++i) {
			var material = cur_recipe.Materials[i];
			var view = materials[i];
			// 재료 있음
			if(material.Index != 0) {
				view.IsVisible = true;
				var item = SystemDataMgr.Instance.ItemMgr.Find(material.Index);
				int own = Player.Instance.InvenMgr.GetOwnItemCount(material.Index);
				// For equipment this value is ignored, because only the Material branches below
				// read it.
				bool is_short = (Player.Instance.InvenMgr.GetOwnItemCount(material.Index) < material.Value);

				for(int j = 0, child_count = view.Controls.Count; j < child_count; ++j) {
					var child = view.Controls[j];
					switch(child.name) {
						case "Sprite":
						var sprite = child as dfSprite;
						sprite.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(material.Index).IconName;
						sprite.Tooltip = material.Index.ToString();
						break;
						case "Background":
						var back = child as dfSprite;
						back.SpriteName = Util.GetItemGradeIcon(item.Grade);
						break;
						case "Name":
						var name = child as dfLabel;
						name.Text = Util.LocalizedNameString(material.Index.ToString());
						break;
						case "Count":
						var count = child as dfLabel;
						int count_num = 0;
						// Stackable materials show the owned count. Equipment counts as 1 once a
						// row is selected and as 0 before that, so the count turns red until the
						// player picks one.
						if(item.Type == ItemType.Material) {
							count_num = Player.Instance.InvenMgr.GetOwnItemCount(material.Index);
						}
						else if(select_material != null) {
							count_num = 1;
						}
						count.Text = Util.AppendString(count_num, " / ", material.Value);
						if(count_num < material.Value) {
							count.Color = Color.red;
						}
						else {
							count.Color = Color.white;
						}
						break;
						case "Price":
						var price = child as dfLabel;
						if(item.Type == ItemType.Material) {
							if(is_short) {
								price.IsVisible = true;
								// The gem cost covers only the shortfall. With a BuyPrice of 5, a
								// requirement of 4 and 1 owned, it shows 5 × 3 = 15.
								price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"),
									Util.ConvertNumberForm(item.BuyPrice * (material.Value - own)));
							}
							else {
								price.IsVisible = false;
							}
						}
						else {
							price.IsVisible = false;
						}
						break;
						case "Buy":
						if(item.Type == ItemType.Material) {
							if(is_short) {
								child.IsVisible = true;
								var binding = child.GetComponent<ButtonDataBinding>();
								binding.data = material;
								binding.binding = BuyMaterial;
							}
							else {
								child.IsVisible = false;
							}
						}
						else {
							child.IsVisible = false;
						}
						break;
					}
				}
			}
			else {
				view.IsVisible = false;
			}
		}
	}

	/// <summary>
	/// Maps each listed inventory instance to its row panel. SetMaterialList fills it,
	/// SelectMaterial reads it, and Clear empties it.
	/// </summary>
	private Dictionary<InventoryData, dfPanel> controls = new Dictionary<InventoryData, dfPanel>();

	private void SetMaterialList() {
		var item = ResourcesMgr.LoadResource("UI/Camp/ManufactureItem") as GameObject;
		for(int i = 0; i < 3; ++i) {
			var material = cur_recipe.Materials[i];
			// The first empty slot ends the scan, so a later slot is never checked. A missing item
			// record skips just that slot.
			if(material == null || material.Index == 0) break;

			var data = SystemDataMgr.Instance.ItemMgr.Find(material.Index);
			if(data == null) continue;

			// 장비만 만들 수 있고
			// 재료는 표시하지 않음
			if(data.Type != ItemType.Material) {
				// Crafting stays blocked until SelectMaterial enables the button again.
				manufacture_btn.IsEnabled = false;

				var source = Player.Instance.InvenMgr.GetOwnItemsByIndex(data.Index);
				for(int j = 0, count = source.Count; j < count; ++j) {
					var value = source[j];
					var control = items.AddPrefab(item);
					var panel = control as dfPanel;
					panel.BackgroundColor = new Color32(120, 120, 120, 255);
					// Dictionary.Add throws if an instance is already a key, which is why the map
					// is cleared before the list is rebuilt.
					controls.Add(value, panel);

					var binding = control.GetComponent<ButtonDataBinding>();
					binding.data = value;
					binding.binding = SelectMaterial;

					for(int k = 0, grandson_count = control.Controls.Count; k < grandson_count; ++k) {
						var grandson = control.Controls[k];
						switch(grandson.name) {
							case "ItemName":
							var label = grandson as dfLabel;
							label.Text = Util.LocalizedNameString(value.item_index.ToString());
							break;
							case "Icon":
							var icon = grandson as dfSprite;
							icon.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(value.item_index).IconName;
							break;
						}

						// The tests run in the order 1, 2, 3, so a slot name containing several of
						// these digits follows the first one that matches. A slot is shown only
						// when MaxGemSocket reaches its number.
						if(grandson.name.Contains("Slot")) {
							// 일반 보석 주입
							if(grandson.name.Contains("1")) {
								// 소켓 사용 가능
								if(data.MaxGemSocket >= 1) {
									// 보석 있음
									if(value.item_socket1 != 0) {
										var socket_item = SystemDataMgr.Instance.ItemMgr.Find(value.item_socket1);
										for(int l = grandson.Controls.Count, greatson_count = 0; greatson_count < l; ++greatson_count) {
											var great_son = grandson.Controls[greatson_count];
											switch(great_son.name) {
												case "Sliced Sprite":
												var back = great_son as dfSlicedSprite;
												back.SpriteName = Util.GetItemGradeIcon(socket_item.Grade);
												break;
												case "Sprite":
												var icon = great_son as dfSprite;
												icon.SpriteName = socket_item.IconName;
												break;
											}
										}
									}
									// 보석 없음
									else {
										for(int l = grandson.Controls.Count, greatson_count = 0; greatson_count < l; ++greatson_count) {
											var great_son = grandson.Controls[greatson_count];
											switch(great_son.name) {
												case "Sliced Sprite":
												var back = great_son as dfSlicedSprite;
												// An empty first socket falls back to the base grade
												// frame and hides the gem icon.
												back.SpriteName = "BackGround_Grade_01";
												break;
												case "Sprite":
												great_son.IsVisible = false;
												break;
											}
										}
									}
									grandson.IsVisible = true;
								}
								else {
									grandson.IsVisible = false;
								}
							}
							// 상급 보석 주입
							else if(grandson.name.Contains("2")) {
								if(data.MaxGemSocket >= 2) {
									// 보석 있음
									if(value.item_socket2 != 0) {
										var socket_item = SystemDataMgr.Instance.ItemMgr.Find(value.item_socket2);
										// Sockets 2 and 3 set the slot's own sprite, and only when
										// a gem is present.
										var icon = grandson as dfSprite;
										icon.SpriteName = socket_item.IconName;
									}
									grandson.IsVisible = true;
								}
								else {
									grandson.IsVisible = false;
								}
							}
							// 최상급 보석 주입
							else if(grandson.name.Contains("3")) {
								if(data.MaxGemSocket >= 3) {
									// 보석 있음
									if(value.item_socket3 != 0) {
										var socket_item = SystemDataMgr.Instance.ItemMgr.Find(value.item_socket3);
										var icon = grandson as dfSprite;
										icon.SpriteName = socket_item.IconName;
									}
									grandson.IsVisible = true;
								}
								else {
									grandson.IsVisible = false;
								}
							}
						}
					}
				}
			}
		}
	}

	public void SelectMaterial<T>(T data) {
		if(select_material != null) {
			// The old row goes back to grey and the new row turns white. The indexer throws if the
			// data was never listed.
			var old_panel = controls[select_material];
			old_panel.BackgroundColor = new Color32(120, 120, 120, 255);
		}
		select_material = data as InventoryData;
		var panel = controls[select_material];
		panel.BackgroundColor = Color.white;
		manufacture_btn.IsEnabled = true;
		// Redrawn so the equipment count changes from 0 to 1.
		SetManufacturePreview();
	}

	public void StartManufacture() {
		if(Player.Instance.Gold < cur_recipe.Price) {
			CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
			return;
		}

		if(cur_recipe.QuestIndex != 0) {
			Dictionary<int, int> clear_quests = null;
			// The saved data maps a quest index to the level cleared. A quest that is missing, or
			// cleared below QuestLevel, blocks crafting.
			SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out clear_quests);
			int quest_level = 1;
			if(!clear_quests.TryGetValue(cur_recipe.QuestIndex, out quest_level) || quest_level < cur_recipe.QuestLevel) {
				CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDQUEST"), 
					string.Format(Util.LocalizedNameString(cur_recipe.QuestIndex.ToString()), cur_recipe.QuestLevel)));
				return;
			}
		}
		
		for(int i = 0; i < 3; ++i) {
			var material = cur_recipe.Materials[i];
			// For equipment, the owned count covers every instance with that index, not only the
			// selected one.
			if(material.Index != 0) {
				int own = Player.Instance.InvenMgr.GetOwnItemCount(material.Index);
				if(own < material.Value) {
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
					return;
				}			
			}			
		}

		// select_material is still null here when no row was picked.
		WebController.Instance.ItemManufacture(cur_recipe, select_material, OnStartManufacture);
	}

	private void OnStartManufacture<T>(T data) {
		CampMgr.Instance.SetPlayerData();
		// The cast gives null when the reply is not a Res_ItemManuFacture.
		Receiver(data as Res_ItemManuFacture);
	}

	public void BuyMaterial<T>(T data) {
		buy_material = data as SDataRecipe.Material;
		var item = SystemDataMgr.Instance.ItemMgr.Find(buy_material.Index);
		int own = Player.Instance.InvenMgr.GetOwnItemCount(buy_material.Index);
		// Builds three popup strings in this order: the title, the body naming the item, and the
		// gem cost of the shortfall.
		var contents = new string[] {
			Util.LocalizedNameString("BUYITEM"),
			string.Format(Util.LocalizedContentsString("BUYITEM"), Util.LocalizedNameString(buy_material.Index.ToString())),
			Util.AppendString(Util.SpriteMarkup("Icon_Gem"), (buy_material.Value - own) * item.BuyPrice)
		};
		
		var popup = PopupMgr.AddPopup(PopupType.USEGEM, ConfirmBuyMaterial);
		popup.SetData(contents);
	}
	
	public void ConfirmBuyMaterial(bool is_ok) {
		if(is_ok) {
			// The owned count and the cost are read again at confirm time, so the request asks
			// only for what is still missing. Cancelling does nothing.
			int own = Player.Instance.InvenMgr.GetOwnItemCount(buy_material.Index);
			var item = SystemDataMgr.Instance.ItemMgr.Find(buy_material.Index);
			if(Player.Instance.Gem >= (buy_material.Value - own) * item.BuyPrice) {
				WebController.Instance.BuyMaterial(buy_material.Index, buy_material.Value - own, OnBuyMaterial);
			}
			else {
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
				return;
			}
		}
	}

	public void OnBuyMaterial<T>(T data) {
		// Redrawn after the purchase so the counts and Buy buttons match the new inventory.
		SetManufacturePreview();
		CampMgr.Instance.SetPlayerData();
	}

	public void Clear() {
		// Does nothing while the panel is hidden, so calling it twice has no further effect.
		if(panel.IsVisible) {
			panel.IsVisible = false;
			select_material = null;
			controls.Clear();

			ClearData();
		}
	}

	private void ClearData() {
		Util.AllRemoveChildControl(items);
	}
}
