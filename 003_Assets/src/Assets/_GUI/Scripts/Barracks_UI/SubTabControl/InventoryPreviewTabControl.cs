/*
 * Keeps the character preview and the equipped-slot panel in step with the player's equipment.
 * RespawnPreview rebuilds the preview only when the incoming set holds an item not already
 * spawned. ClearPreviewItems empties that record, so the next call rebuilds. SetEquipItem redraws
 * each slot and records its highlight sprite by item type, and SelectItem uses that record to
 * highlight the clicked slot.
 */
using UnityEngine;
using BMNet;
using System.Collections.Generic;

public class InventoryPreviewTabControl : PreviewTabControl
{
    
    /// <summary>
    /// Items last passed to the base preview, used to skip rebuilding when nothing new arrives.
    /// </summary>
    protected Dictionary<ItemType, SecureSDataItem> spawned_items = new Dictionary<ItemType, SecureSDataItem>();
	
	private Barracks barracks;

	private Dictionary<ItemType, dfSprite> equiped_items = new Dictionary<ItemType, dfSprite>();
	
	public dfPanel items;
	private dfSprite selected_item;
	
    public override void Wake()
	{
		barracks = GameObject.FindObjectOfType<Barracks>();
		
		base.Wake();
	}
	
	public override void Select()
	{
		ClearPreviewItems();
		barracks.SetInformation();
		
		base.Select();
	}
	
	public override void Unselect()
	{
		ClearPreviewItems();
		
		base.Unselect();
	}
	
	public override void RespawnPreview(Dictionary<BMNet.ItemType, SecureSDataItem> items)
	{
		SetEquipItem();

		foreach(SecureSDataItem item in items.Values)
		{
			// One unspawned item is enough to replace the record with a copy of items and rebuild;
			// an empty set, or one whose items were all spawned already, rebuilds nothing.
			if (!spawned_items.ContainsValue(item)) 
			{
				spawned_items.Clear();
				spawned_items = new Dictionary<BMNet.ItemType, SecureSDataItem>(items);
				
				base.RespawnPreview(items);
				return;
			}
		}
	}
		
    public void ClearPreviewItems()
    {
        spawned_items.Clear();
    }
	
	public override void Respawn()
	{
		ClearPreviewItems();
		SetEquipItem();

		base.Respawn();
	}
	
	private void SetEquipItem()
	{
		equiped_items.Clear();
		
		for(int i = 0, i_count = items.Controls.Count; i < i_count ; ++i)
		{
			dfControl parent_control = items.Controls[i];
			
			// Each child panel's name is parsed as an EquipSlot member to find that slot's
			// equipped item; a name that fails to parse makes Enum.Parse throw.
			InventoryData inven_equip_item = Player.Instance.InvenMgr.GetEquippedItem((EquipSlot)(int)System.Enum.Parse(typeof(EquipSlot), parent_control.name));
			SecureSDataItem equip_item_data = null;
			if(inven_equip_item != null)
			{
				equip_item_data = SystemDataMgr.Instance.ItemMgr.Find(inven_equip_item.item_index);
			}
			for(int j = 0, j_count = parent_control.Controls.Count; j < j_count; ++j)
			{
				dfControl control = parent_control.Controls[j];
				switch(control.name)
				{
				case "Icon":
					if(equip_item_data != null)
					{
						control.IsVisible = true;
						dfSprite icon = control as dfSprite;
						icon.SpriteName = equip_item_data.IconName;
					}
					else
					{
						control.IsVisible = false;
					}
					break;
				case "Background":
					{
						dfSprite sprite = control as dfSprite;
							if(equip_item_data != null)
							{
							sprite.SpriteName = Util.GetItemGradeIcon(equip_item_data.Grade);
						}
						else
						{
							sprite.SpriteName = "None";
						}
						break;
					}
				case "Highlight":
					if(inven_equip_item != null)
					{
						// Keyed by item type, so two slots holding items of the same type would
						// make Add throw; the highlight starts hidden.
						equiped_items.Add(equip_item_data.Type, control as dfSprite);
					}
					control.IsVisible = false;

					break;
				}
			}
			ButtonDataBinding binding = parent_control.GetComponent<ButtonDataBinding>();
			if(inven_equip_item != null)
			{
				parent_control.IsEnabled = true;
				binding.data = inven_equip_item;
				// Clicking an occupied slot first informs the Barracks and then highlights the
				// slot here; empty slots are disabled instead.
				binding.binding = (item)=>barracks.SelectItem(item);
				binding.binding += (item)=>SelectItem(item);
			}
			else
			{
				parent_control.IsEnabled = false;
			}
		}
	}
	
	private void SelectItem<T>(T data)
	{
	
		if(selected_item != null)
			selected_item.IsVisible = false;
			
		InventoryData produce_data = data as InventoryData;
		SecureSDataItem sdata_item = SystemDataMgr.Instance.ItemMgr.Find(produce_data.item_index);
		// Finds the highlight by the clicked item's type, so this relies on SetEquipItem having
		// recorded that type.
		selected_item = equiped_items[sdata_item.Type];
		selected_item.IsVisible = true;
	}
}
