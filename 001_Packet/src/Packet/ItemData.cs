/*
 * Item records at three levels of detail: full inventory rows, a bare index and count pair, and
 * worn-item rows that keep the socket fields but drop count, state and exp.
 */
namespace BMNet {
    public class InventoryData {
        /// <summary>
        /// Named values for item_state, though that field is a plain int and accepts any value.
        /// </summary>
        public static class ITEM_STATE {
            public const int IDLE = 0;
            public const int EQUIP = 1;
        }

        public long inven_sn;
        public int item_index;
        public int item_type;
        public int item_count;
        public int item_state;
        public int item_exp;
        public int item_socket1;
        public int item_socket2;
        public int item_socket3;
    }

    public class ItemData {
        public long inven_sn;
        public int item_index;
        public int item_count;
    }

    public class WearItemData {
        public long inven_sn;
        public int item_index;
        public int item_type;
        public int item_socket1;
        public int item_socket2;
        public int item_socket3;
    }
}
