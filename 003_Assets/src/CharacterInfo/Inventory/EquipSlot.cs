//@brief InventoryMgr.equippedItems 인덱스
public enum EquipSlot
{
	None = -1,
	Weapons = 0,
	Head,
	Upper,
	Lower,
	Gloves,
	Boots,
	Necklace,
	Ring,
	Bracelet,
}
