/*
 * Shop and in-app purchase messages: purchase requests carry SKUs with payload or receipt strings
 * and signatures, and responses return remaining currency.
 */
using System.Collections.Generic;

namespace BMNet {
    public class Req_PremiumShopBuyCash {
        public string SKU;
        public string pay_load;
        public string signature;

        /// <summary>
        /// Sets both verification strings in one call; the parameters shadow the fields, so this.
        /// is needed to assign them.
        /// </summary>
        public void SetGoogleSignatureVerify(string pay_load, string signature) {
            this.pay_load = pay_load;
            this.signature = signature;
        }
    }

    public class Res_PremiumShopBuyCash : ResponseBase {
        public int remain_cash;
    }

    public class Req_PremiumShopBuyItem {
        public int index;
    }

    public class Res_PremiumShopBuyItem : ResponseBase {
        public int remain_gold;
        public int remain_cash;
        public int remain_bone;
        public List<ItemData> reward_items = new List<ItemData>();
    }

    public class Req_InAppPurchase {
        public byte device_type;
        public string SKU;
        public string message_json;
        public string receipt_bytes;
        public string signature;
    }

    public class Res_InAppPurchase : ResponseBase {
        public int remain_cash;
        /// <summary>
        /// The SKU comes back with the new cash total.
        /// </summary>
        public string SKU;
    }
}
