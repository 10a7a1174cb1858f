/*
 * Tracks the character's owned items, keyed by inventory serial number, plus an array of equipped
 * items indexed by equip slot. Items come in through SetItem or SetItems, which clamp stack counts
 * to the item table, remove empty stacks and put items already marked as equipped back into their
 * slots. Each query scans the owned items and looks up the static item data through
 * SystemDataMgr.Instance.ItemMgr to filter by index, category, type, group or subgroup. EquipItem
 * and UnEquipItem keep each item's item_state in step with the slot array, and the prefab helpers
 * load models for the equipped weapon and armor.
 */
using BMNet;
using System.Collections.Generic;
using UnityEngine;

public class InventoryMgr
{
    public bool need_inven_update = true;

    /// <summary>
    /// Indexed by the integer value of EquipSlot; an empty slot holds null.
    /// </summary>
    private InventoryData[] equippedItems = new InventoryData[9];

    /// <summary>
    /// Keyed by inven_sn, so setting an item with an existing serial replaces that entry instead of
    /// adding a second one.
    /// </summary>
    private Dictionary<long, InventoryData> ownItems = new Dictionary<long, InventoryData>();

    /// <summary>
    /// Returns every stack whose item_index matches, in dictionary enumeration order; an unmatched
    /// index gives an empty list.
    /// </summary>
    public List<InventoryData> GetOwnItemsByIndex(int index)
    {
        List<InventoryData> items = new List<InventoryData>();

        foreach (InventoryData item in ownItems.Values)
        {
            if (index == item.item_index)
            {
                items.Add(item);
            }
        }

        return items;
    }

    /// <summary>
    /// Keeps items whose table Category is one of the arguments, then sorts them by category.
    /// </summary>
    public List<InventoryData> GetOwnItemsByCategory(params ItemCategory[] category)
    {
        List<ItemCategory> filter = new List<ItemCategory>(category);

        List<InventoryData> items = new List<InventoryData>();

        foreach (InventoryData item in ownItems.Values)
        {
            if (filter.Contains(SystemDataMgr.Instance.ItemMgr.Find(item.item_index).Category))
            {
                items.Add(item);
            }
        }

        // List.Sort is not stable, so items that share a category have no guaranteed order among
        // themselves.
        items.Sort(new SortByCategory());

        return items;
    }

    /// <summary>
    /// Same as the category filter, but matches and sorts on the table Type.
    /// </summary>
    public List<InventoryData> GetOwnItemsByType(params ItemType[] type)
    {
        List<ItemType> filter = new List<ItemType>(type);

        List<InventoryData> items = new List<InventoryData>();

        foreach (InventoryData item in ownItems.Values)
        {
            SecureSDataItem find = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);

            if (filter.Contains(find.Type))
            {
                items.Add(item);
            }
        }

        items.Sort(new SortByType());

        return items;
    }

    /// <summary>
    /// Matches on the table Group and returns the items unsorted.
    /// </summary>
    public List<InventoryData> GetOwnItemsByGroup(params string[] group)
    {
        List<string> filter = new List<string>(group);

        List<InventoryData> items = new List<InventoryData>();

        foreach (InventoryData item in ownItems.Values)
        {
            if (filter.Contains(SystemDataMgr.Instance.ItemMgr.Find(item.item_index).Group))
            {
                items.Add(item);
            }
        }

        return items;
    }

    /// <summary>
    /// Filters a list the caller supplies, not the owned dictionary, so it can narrow the result of
    /// a group query by SubGroup.
    /// </summary>
    public List<InventoryData> GetOwnItemsBySubGroup(List<InventoryData> group, params string[] subgroup)
    {
        List<string> filter = new List<string>(subgroup);

        List<InventoryData> items = new List<InventoryData>();

        foreach (InventoryData item in group)
        {
            if (filter.Contains(SystemDataMgr.Instance.ItemMgr.Find(item.item_index).SubGroup))
            {
                items.Add(item);
            }
        }

        return items;
    }

    /// <summary>
    /// Both conditions must hold: the table Type equals type, and the table Group is one of the
    /// given strings.
    /// </summary>
    public List<InventoryData> GetOwnItemsByGroup(ItemType type, params string[] group)
    {
        List<string> subgroup = new List<string>(group);

        List<InventoryData> items = new List<InventoryData>();

        foreach (InventoryData item in ownItems.Values)
        {
            SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);

            if (data.Type == type
                && subgroup.Contains(SystemDataMgr.Instance.ItemMgr.Find(item.item_index).Group))
            {
                items.Add(item);
            }
        }

        return items;
    }
    /// <summary>
    /// Adds up the counts of all stacks that share an index; for example, stacks of 30 and 99 give
    /// 129.
    /// </summary>
    public int GetOwnItemCount(int index)
    {
        int count = 0;

        List<InventoryData> items = GetOwnItemsByIndex(index);

        for (int i = 0, max = items.Count; i < max; ++i)
        {
            InventoryData data = items[i];

            count += data.item_count;
        }

        return count;
    }

    public InventoryData GetEquippedItem(EquipSlot slot)
    {
        return equippedItems[(int)slot];
    }

    public SecureSDataItem GetEquippedItemData(EquipSlot slot)
    {
        InventoryData item = GetEquippedItem(slot);

        if (item != null)
            return SystemDataMgr.Instance.ItemMgr.Find(item.item_index);

        return null;
    }

    /// <summary>
    /// Skips empty slots and slots whose item has item_index 0, and returns items in slot order.
    /// </summary>
    public List<InventoryData> GetEquippedItems()
    {
        List<InventoryData> items = new List<InventoryData>();

        for (int i = 0, max = equippedItems.Length; i < max; ++i)
        {
            InventoryData item = equippedItems[i];

            if (item != null && item.item_index != 0)
                items.Add(item);
        }

        return items;
    }

    /// <summary>
    /// Same slot walk as GetEquippedItems, but returns the table entries instead of the inventory
    /// records.
    /// </summary>
    public List<SecureSDataItem> GetEquippedItemsData()
    {
        List<SecureSDataItem> items = new List<SecureSDataItem>();

        for (int i = 0, max = equippedItems.Length; i < max; ++i)
        {
            InventoryData item = equippedItems[i];

            if (item != null && item.item_index != 0)
                items.Add(SystemDataMgr.Instance.ItemMgr.Find(item.item_index));
        }

        return items;
    }

    /// <summary>
    /// Returns the first equipped entry with the Weapon category, in slot order, or null when none
    /// is equipped.
    /// </summary>
    private SecureSDataItem GetEquippedWeapon()
    {
        List<SecureSDataItem> items = GetEquippedItemsData();

        for (int i = 0, max = items.Count; i < max; ++i)
        {
            SecureSDataItem item = items[i];

            if (item != null && item.Category == ItemCategory.Weapon)
                return item;
        }

        return null;
    }

    private List<SecureSDataItem> GetEquippedArmors()
    {
        List<SecureSDataItem> items = new List<SecureSDataItem>();

        List<SecureSDataItem> data = GetEquippedItemsData();

        for (int i = 0, max = data.Count; i < max; ++i)
        {
            SecureSDataItem item = data[i];

            if (item.Category == ItemCategory.Armor)
                items.Add(item);
        }

        return items;
    }

    /// <summary>
    /// Loads one prefab per equipped armor; the resource path joins the item's Type, a slash and
    /// its Prefab name through Util.AppendString.
    /// </summary>
    public List<GameObject> GetEquippedArmorsPrefab()
    {
        List<GameObject> prefabs = new List<GameObject>();

        List<SecureSDataItem> items = GetEquippedArmors();

        for (int i = 0, max = items.Count; i < max;++i)
        {
            SecureSDataItem item = items[i];

            prefabs.Add(ResourcesMgr.LoadResource(Util.AppendString(item.Type, "/", item.Prefab)) as GameObject);
        }

        return prefabs;
    }

    /// <summary>
    /// Returns null when no weapon is equipped; otherwise it builds the same Type/Prefab path as
    /// the armor helper.
    /// </summary>
    public GameObject GetEquippedWeaponPrefab()
    {
        SecureSDataItem item = GetEquippedWeapon();

        if (item == null)
            return null;

        return ResourcesMgr.LoadResource(Util.AppendString(item.Type, "/", item.Prefab)) as GameObject;
    }

    /// <summary>
    /// Maps an item type to the slot it occupies; the four weapon types share the Weapons slot, and
    /// any other type gives EquipSlot.None.
    /// </summary>
    private EquipSlot GetEquipSlot(ItemType type)
    {
        switch (type)
        {
            case ItemType.Head:         return EquipSlot.Head;
            case ItemType.Upper:        return EquipSlot.Upper;
            case ItemType.Lower:        return EquipSlot.Lower;
            case ItemType.Gloves:       return EquipSlot.Gloves;
            case ItemType.Boots:        return EquipSlot.Boots;
            case ItemType.Necklace:     return EquipSlot.Necklace;
            case ItemType.Blade:
            case ItemType.Gauntlet:
            case ItemType.Lance:
            case ItemType.Shackle:      return EquipSlot.Weapons;
            case ItemType.Ring:         return EquipSlot.Ring;
            case ItemType.Bracelet:     return EquipSlot.Bracelet;
        }

        return EquipSlot.None;
    }

    /// <summary>
    /// Looks the item up by serial number and derives its slot from the item_type stored on the
    /// inventory record.
    /// </summary>
    public void EquipItem(long sn)
    {
        InventoryData item = FindItem(sn);

        EquipSlot slot = GetEquipSlot((ItemType)item.item_type);

        // Clears the slot before writing to it, so the item that was there goes back to IDLE;
        // re-equipping the same item sets it to IDLE and then to EQUIP.
        UnEquipItem(slot);

        equippedItems[(int)slot] = item;
        equippedItems[(int)slot].item_state = (int)InventoryData.ITEM_STATE.EQUIP;
    }

    /// <summary>
    /// Does nothing if the slot is already empty.
    /// </summary>
    public void UnEquipItem(EquipSlot slot)
    {
        if (equippedItems[(int)slot] != null)
        {
            equippedItems[(int)slot].item_state = (int)InventoryData.ITEM_STATE.IDLE;
            equippedItems[(int)slot] = null;
        }
    }

    /// <summary>
    /// Empties both collections; it does not change the item_state of the removed records.
    /// </summary>
    public void ClearItems()
    {
        ownItems.Clear();
        System.Array.Clear(equippedItems, 0, equippedItems.Length);
    }

    public void SetItems(List<InventoryData> inven_items)
    {
        for (int i = 0, max = inven_items.Count; i < max; ++i)
        {
            InventoryData data = inven_items[i];

            SetItem(data);
        }
    }

    /// <summary>
    /// Builds a new IDLE record, copying item_type from the table, and passes it to the record
    /// overload below; the return value is the same.
    /// </summary>
    public bool SetItem(long sn, int item_index, int count, int socket1 = 0, int socket2 = 0, int socket3 = 0)
    {
        SecureSDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(item_index);

        InventoryData item_info = new InventoryData();
        item_info.inven_sn = sn;
        item_info.item_index = item_index;
        item_info.item_count = count;
        item_info.item_socket1 = socket1;
        item_info.item_socket2 = socket2;
        item_info.item_socket3 = socket3;
        item_info.item_state = (int)InventoryData.ITEM_STATE.IDLE;
        item_info.item_type = (int)item_data.Type;
        return SetItem(item_info);
    }

    /// <summary>
    /// Stores the record first and then corrects its count. Because the stored entry is this same
    /// object, clamping it also changes the entry in the dictionary.
    /// </summary>
    public bool SetItem(InventoryData item_info)
    {
        // 해당 아이템 있는지 확인
        if (ownItems.ContainsKey(item_info.inven_sn))
        {
            ownItems[item_info.inven_sn] = item_info;
        }
        else
        {
            ownItems.Add(item_info.inven_sn, item_info);
        }

        // 개수 변경
        SecureSDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(item_info.item_index);

        // With MaxCount 99, a count of 150 becomes 99 and the item is kept.
        if (item_info.item_count > item_data.MaxCount)
        {
            item_info.item_count = item_data.MaxCount;
        }
        else if (item_info.item_count <= 0)
        {
            ownItems.Remove(item_info.inven_sn);
            item_info = null;
            return false;
        }

        SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item_info.item_index);
        // Expendable items are never slotted. For other items, the EQUIP state taken from the
        // record puts the item into its slot without resetting whatever was there before.
        if (data.Category != ItemCategory.Expendable && item_info.item_state == (int)InventoryData.ITEM_STATE.EQUIP)
        {
            equippedItems[(int)GetEquipSlot(data.Type)] = item_info;
        }

        return true;
    }

    /// <summary>
    /// Returns null for an unknown serial number.
    /// </summary>
    public InventoryData FindItem(long sn)
    {
        if(ownItems.ContainsKey(sn))
        {
            return ownItems[sn];
        }

        return null;
    }

    /// <summary>
    /// Orders items by the table Category of their index, comparing the enum values.
    /// </summary>
    private class SortByCategory : IComparer<InventoryData>
    {
        #region IComparer<Item> 멤버

        public int Compare(InventoryData item1, InventoryData item2)
        {
            SecureSDataItem info1 = SystemDataMgr.Instance.ItemMgr.Find(item1.item_index);
            SecureSDataItem info2 = SystemDataMgr.Instance.ItemMgr.Find(item2.item_index);

            return info1.Category.CompareTo(info2.Category);
        }

        #endregion
    }

    /// <summary>
    /// Orders items by the table Type of their index, comparing the enum values.
    /// </summary>
    private class SortByType : IComparer<InventoryData>
    {
        #region IComparer<Item> 멤버

        public int Compare(InventoryData item1, InventoryData item2)
        {
            SecureSDataItem info1 = SystemDataMgr.Instance.ItemMgr.Find(item1.item_index);
            SecureSDataItem info2 = SystemDataMgr.Instance.ItemMgr.Find(item2.item_index);

            return info1.Type.CompareTo(info2.Type);
        }

        #endregion
    }
}
