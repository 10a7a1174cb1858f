/*
 * Holds one inventory entry: its item data, equip slot, guid and stack count.
 */
using UnityEngine;

public class ItemInfo
{
    public SecureSDataItem itemData;

    public EquipSlot equipSlot = EquipSlot.None;
    public long guid = -1;
    public int count;

    //Constructor
    public ItemInfo(long guid ,SecureSDataItem item_data, int _count)
    {
        itemData = item_data;
        equipSlot = EquipSlot.None;
        this.guid = guid;
        count = _count;
    }

    //Methods
    public bool UseItem()
    {
        var category = itemData.Category;
        return false;
    }
}
