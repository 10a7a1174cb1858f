/*
 * Shows the items received from a premium purchase. Set fills one row per item and hooks the
 * coverflow, so changing the selected row sends that row's bound item to SelectItem, which shows
 * the product name and the item's description. Clear unhooks the coverflow and removes the rows.
 * AddBuy closes the panel and asks the current Shop section to buy the same product again.
 */
using UnityEngine;
using ES2Types;
using BMNet;
using System.Collections.Generic;

public class ShopReward : MonoBehaviour 
{
	public dfPanel panel;
	public dfLabel product_name;
	public dfPanel item_list;
	public dfLabel item_description;
	public dfLabel price;
	public Coverflow coverflow;

	private SDataPremiumShop premium;

	public void Set(SDataPremiumShop premium, List<ItemData> items)
	{
		this.premium = premium;
		var prefab = ResourcesMgr.LoadResource("UI/Camp/PremiumRewardItem") as GameObject;
		this.panel.IsVisible = true;
		// The price line is the currency icon markup followed by the price.
		this.price.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", premium.BuyType)), this.premium.BuyPrice);
		for (int i = 0, cnt = items.Count; i < cnt; ++i)
		{
			var item = items[i];
			var equip = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
			var anchor = this.item_list.AddPrefab(prefab);
			for (int j = 0, control_cnt = anchor.Controls.Count; j < control_cnt; ++j)
			{
				var control = anchor.Controls[j];
				switch (control.name)
				{
				case "Name":
					var label = control as dfLabel;
					label.Text = Util.LocalizedNameString(equip.Index.ToString());
					break;
				case "Count":
					var count = control as dfLabel;
					count.Text = string.Format(Util.LocalizedContentsString("COUNT"), item.item_count);
					break;
				case "Icon":
					var icon = control as dfSprite;
					icon.SpriteName = equip.IconName;
					break;
				case "IconBack":
					var back = control as dfSprite;
					back.SpriteName = Util.GetItemGradeIcon(equip.Grade);
					break;
				}
			}
			var binder = anchor.GetComponent<ButtonDataBinding>();
			// Each row's binding carries the item's system data, which SelectItem reads back as
			// SecureSDataItem.
			binder.binding += this.SelectItem;
			binder.data = equip;
		}
		this.coverflow.SelectedIndexChanged += this.SelectItemByFlow;
		this.coverflow.Reset();
	}

	private void SelectItemByFlow(object flow, int index)
	{
		var control = this.coverflow.GetSelectedControl();
		var binder = control.GetComponent<ButtonDataBinding>();
		binder.Send();
	}

	private void SelectItem<T>(T data)
	{
		var item = data as SecureSDataItem;
		this.product_name.Text = Util.LocalizedNameString(this.premium.Index.ToString());
		this.item_description.Text = Util.LocalizedContentsString(item.Index.ToString());
	}

	public void Close()
	{
		this.Clear();
	}

	public void AddBuy()
	{
		// Closing first removes the old rows, so the next purchase reply's call to Set starts from
		// an empty list. The cast expects the current section to be the Shop.
		this.Close();

		var shop = CampMgr.Instance.CurSection as Shop;
		shop.AddBuyItem();
	}
	
	public void Clear()
	{
		this.panel.IsVisible = false;
		this.premium = null;
		this.coverflow.SelectedIndexChanged -= this.SelectItemByFlow;
		this.item_list.AllRemoveChildControl();
	}
}
