/*
 * Lists the player's owned items of itemType as prefab rows in a scroll panel, ordered by grade
 * and keyed by inventory serial number. Select resets the Barracks, registers this tab with it,
 * builds the rows and scrolls to the top; Unselect and Reset discard the rows. Clicking a row
 * informs the Barracks and shows that row's Frame, and EquipItem moves the Equip marker.
 * select_item and equip_item remember which row carries each marker, so the old marker can be
 * hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BMNet;

public class InventoryTabControl : TabControl
{
	/// <summary>
	/// Defaults to -1, outside the named item types; SetControls queries owned items by whatever
	/// value is set here.
	/// </summary>
	public ItemType itemType = (ItemType)(-1);

	private Barracks barracks;

	private InventoryData select_item;
	
	/// <summary>
	/// Row controls by inven_sn; rows are looked up here to toggle their Frame and Equip markers.
	/// </summary>
	private Dictionary<long, dfControl> items = new Dictionary<long, dfControl>();
	
	private InventoryData equip_item;
	
	public override void Wake()
	{
		barracks = GameObject.FindObjectOfType<Barracks>();
		
		base.Wake();
	}
	public override void Init()
	{
		use_step = false;
		
		base.Init();
	}
	
	public override void Select ()
	{
		barracks.Reset();
		barracks.SetTabControl(this);
		SetControls();

		dfScrollPanel panel = control as dfScrollPanel;
		panel.ScrollPosition = Vector2.zero;
	}
	
	public override void Unselect()
	{
		select_item = null;
		ClearControls();
	}
    
	private void SetControls()
	{
		GameObject control_prefab = ResourcesMgr.LoadResource("UI/Camp/Item") as GameObject;
		List<InventoryData> produce_datas = null;
		
		// Both card pack types share one list, whichever of the two this tab is set to.
		if((int)itemType == (int)ItemType.FairyCardPack || (int)itemType == (int)ItemType.FairyEquipmentCardPack)
		{
			produce_datas = Player.Instance.InvenMgr.GetOwnItemsByType(new ItemType[]{ItemType.FairyCardPack, ItemType.FairyEquipmentCardPack});
		}
		else
		{
			produce_datas = Player.Instance.InvenMgr.GetOwnItemsByType(new ItemType[]{itemType});
		}
		produce_datas.Sort((x, y) => {
			SecureSDataItem item_x = SystemDataMgr.Instance.ItemMgr.Find(x.item_index);
			SecureSDataItem item_y = SystemDataMgr.Instance.ItemMgr.Find(y.item_index);
			
			// Negated so higher grades come first, with ties ordered by ascending Index; e.g.
			// (grade 5, index 20), (3, 10), (5, 7) sort as (5, 7), (5, 20), (3, 10).
			int diff = -item_x.Grade.CompareTo(item_y.Grade);
			if(diff == 0)
			{
				diff = item_x.Index.CompareTo(item_y.Index);
			}
			return diff;
		});
		for(int i = 0, i_count = produce_datas.Count; i < i_count ; ++i)
		{
			InventoryData produce_data = produce_datas[i];
			SecureSDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(produce_data.item_index);
			
			dfControl item_control = control.AddPrefab(control_prefab);
			// Add throws on a repeated serial, so the rows must be cleared before they are built
			// again, as Reset does.
			items.Add(produce_data.inven_sn, item_control);
			for(int j = 0, j_count = item_control.Controls.Count; j < j_count; ++j )
			{
				dfControl childControl = item_control.Controls[j];
				switch(childControl.name)
				{
				case "Icon":
					dfSprite icon = childControl as dfSprite;
					icon.SpriteName = item_data.IconName;
					break;
				case "Equip":
					// item_state 1 marks an equipped item; if several carry it, the last one
					// listed becomes equip_item.
					if(produce_data.item_state == 1)
					{
						equip_item = produce_data;
						childControl.IsVisible = true;
					}
					else
					{
						childControl.IsVisible = false;
					}
					break;
				case "Lock":
					childControl.IsVisible = false;
					break;
				case "Collected":
					childControl.IsVisible = false;
					break;
				case "Frame":
					childControl.IsVisible = false;
					break;
				case "Alram":
					childControl.IsVisible = false;
					break;
				case "Element":
					if(item_data.Lookup.ElementType == ElementType.None)
					{
						childControl.IsVisible = false;
					}
					else
					{
						dfSprite element = childControl as dfSprite;
						element.SpriteName = Util.AppendString("Icon_Stat_", item_data.Lookup.ElementType, "Power");
					}
					break;
				case "Abnormal":
					if(item_data.Lookup.AbnormalType == AbnormalType.None)
					{
						childControl.IsVisible = false;
					}
					else
					{
						dfSprite abnormal = childControl as dfSprite;
						abnormal.SpriteName = Util.AppendString("Icon_Stat_", item_data.Lookup.AbnormalType, "Power");
					}
					break;
				case "Background":
					dfSprite sprite = childControl as dfSprite;
					sprite.SpriteName = Util.GetItemGradeIcon(item_data.Grade);
					break;
				case "Name":
					dfLabel name = childControl as dfLabel;
					name.Text = Util.LocalizedNameString(item_data.Index.ToString());
					break;
				case "Grade":
					dfLabel grade = childControl as dfLabel;
					grade.Text = string.Format(Util.LocalizedContentsString("GRADE"), item_data.Grade);
					grade.Color = Util.GetItemGradeColor(item_data.Grade);
					break;
				case "Count":
					// A stack count is shown only for card packs and Expendable items.
					if((int)itemType == (int)ItemType.EagleCardPack || (int)itemType == (int)ItemType.FairyCardPack || (int)itemType == (int)ItemType.FairyEquipmentCardPack || (int)ItemCategory.Expendable == (int)item_data.Category)
					{
						dfLabel count = childControl as dfLabel;
						count.Text = Util.AppendString("x", produce_data.item_count);
					}
					else
					{
						childControl.IsVisible = false;
					}
					break;
				}
			}
			
			ButtonDataBinding binding = item_control.GetComponent<ButtonDataBinding>();
			binding.data = produce_data;
			binding.binding = (item)=>barracks.SelectItem(item);
			binding.binding += (item)=>SelectItem(item);
            
            UnSelectItem(produce_data);
		}
    }
    
    private void ClearControls()
    {
        items.Clear();
        Util.AllRemoveChildControl(control);
    }
    
    public void UnSelectItem(InventoryData item)
    {
		// A null item is ignored, so the first selection after Unselect or Reset works; a non-null
		// item must have a row in items, or the lookup throws.
		if(item != null)
		{
	        dfControl controls = items[item.inven_sn];
	        
	        for(int i = 0; i < controls.Controls.Count; ++i )
	        {
	            dfControl control = controls.Controls[i];
	            if(control.name == "Frame")
	            {
	                control.IsVisible = false;
	            }
	        }
		}
    }
    
    public void SelectItem<T>(T data)
    {
        // Hides the previous selection's Frame before showing the Frame on this row.
        UnSelectItem(select_item);
        
        InventoryData item = data as InventoryData;
        select_item = item;
        dfControl controls = items[item.inven_sn];
        
        for(int i = 0; i < controls.Controls.Count; ++i )
        {
            dfControl control = controls.Controls[i];
            if(control.name == "Frame")
            {
                control.IsVisible = true;
            }
        }
    }
	
	public void EquipItem(InventoryData item)
	{
		// Hides the Equip marker on the previous item's row, which must still exist in items,
		// before showing it on the new one.
		if(equip_item != null)
		{
			VisibleEquip(false);
		}
		equip_item = item;
		VisibleEquip(true);
	}
	
	private void VisibleEquip(bool visible)
	{
		dfList<dfControl> controls = items[equip_item.inven_sn].Controls;
		for(int i = 0; i < controls.Count; ++i )
		{
			dfControl control = controls[i];
			if(control.name == "Equip")
			{
				control.IsVisible = visible;
			}
		}
	}
	
	public override void Reset()
	{
		// Drops the selection and rebuilds the rows from the current inventory.
		select_item = null;
		
		ClearControls();
		SetControls();
	}
}
