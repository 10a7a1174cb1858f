/*
 * Inventory messages for listing, buying, changing, crafting, upgrading, selling, consuming and
 * socket enchanting of items. Several requests name an item by both inven_sn and item_index, and
 * responses return the affected InventoryData rows with the remaining gold or cash. Every list
 * field starts empty, and single InventoryData fields stay null until set.
 */
using System.Collections.Generic;

namespace BMNet {
    public class Req_GetInventoryData {
        public long character_sn;
    }

    public class Res_GetInventoryData : ResponseBase {
        public List<InventoryData> inven_data = new List<InventoryData>();
    }

    public class Req_ItemMaterialBuy {
        public int item_index;
        public int buy_count;
    }

    public class Res_ItemMaterialBuy : ResponseBase {
        public InventoryData itembuy_data;
        public int remain_gold;
        public int remain_cash;
    }

    public class Req_ItemChange {
        public long inven_sn;
        public int item_index;
        public int item_type;
    }

    public class Res_ItemChange : ResponseBase {
        public long inven_sn;
    }

    public class Req_ItemManuFacture {
        /// <summary>
        /// Ingredients travel as ItemData holding sn, index and count, while the response returns
        /// them as full InventoryData rows.
        /// </summary>
        public int recipe_index;
        public List<ItemData> recipe_item = new List<ItemData>();
    }

    public class Res_ItemManuFacture : ResponseBase {
        public int remain_gold;
        public InventoryData rewards_item;
        public List<InventoryData> recipe_item = new List<InventoryData>();
    }

    public class Req_ItemUpgrade {
        public long inven_sn;
        public int item_index;
        public int level_point;
        public List<ItemData> ugr_stone = new List<ItemData>();
    }

    public class Res_ItemUpgrade : ResponseBase {
        public int remain_gold;
        /// <summary>
        /// Both the pre-upgrade and post-upgrade rows are returned, so the two can be compared.
        /// </summary>
        public InventoryData before_item;
        public InventoryData upgrade_item;
        public List<InventoryData> remain_stone = new List<InventoryData>();
    }

    public class Req_ItemSell {
        public long inven_sn;
        public int item_index;
        public int sell_count;
    }

    public class Res_ItemSell : ResponseBase {
        public int remain_gold;
        public InventoryData remain_item;
    }

    public class Req_UseConsumable {
        public int use_type;
        public int trade_type;
    }

    public class Res_UseConsumable : ResponseBase {
        public int return_type;
        public int remain_count;
        public int recovery_count;
        public int remain_gold;
        public int remain_cash;
    }

    /// <summary>
    /// Names the target item and the shard together, plus a slot number, while InventoryData holds
    /// three socket fields.
    /// </summary>
    public class Req_ItemEnchantReg {
        public long inven_sn;
        public int item_index;
        public long shard_inven_sn;
        public int shard_item_index;
        public byte shard_slot_num;
    }

    public class Res_ItemEnchantReg : ResponseBase {
        public int remain_gold;
        public InventoryData remain_item;
        public InventoryData remain_shard;
    }

    public class Req_ItemEnchantDel {
        /// <summary>
        /// A bool selecting between two removal modes; the response answers with remain_cash and a
        /// new_shard row.
        /// </summary>
        public bool del_type;
        public long inven_sn;
        public int item_index;
        public int shard_item_index;
        public byte shard_slot_num;
    }

    public class Res_ItemEnchantDel : ResponseBase {
        public int remain_cash;
        public InventoryData remain_item;
        public InventoryData new_shard;
    }
}
