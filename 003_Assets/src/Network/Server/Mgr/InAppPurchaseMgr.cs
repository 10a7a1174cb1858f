/*
 * Lets shop items, known by integer index, be bought through the Android billing plugin and
 * confirmed by the game server. Init registers each pay-type premium item as a product, hooks the
 * plugin's purchase, consume and setup events, and opens the store. Purchases are possible only
 * once billing connects and product details arrive, which sets the state to Ready. Purchase moves
 * to Consuming or Purchasing, the plugin callbacks send the purchase to the server, and the
 * server's reply returns the state to Ready and consumes the item so it can be bought again.
 */
using BMNet;
using System;
using System.Collections.Generic;

public class InAppPurchaseMgr
{
    /// <summary>
    /// Purchase acts only in Ready; None lasts until product details load, and a failed setup or
    /// product retrieval leaves the state in None.
    /// </summary>
    private enum Process
    {
        None,
        Ready,
        Consuming,
        Purchasing,
    }

    private const string prefix = "com.mivafen.ire.";

    private Process curProcess = Process.None;

    public void Init(string store_key)
    {
        if (curProcess != Process.None)
            return;

        List<SDataPremiumShop> shop_list = SystemDataMgr.Instance.PremiumMgr.GetPremiumsByTradeType(TradeType.Pay);
        foreach (var item in shop_list)
            SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(IndexToPID(item.Index));

        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        // With an empty key the store is not opened, so billing setup never finishes and the state
        // stays None.
        if (store_key != string.Empty)
            SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore(store_key);
    }

    /// <summary>
    /// Builds the store product id from the prefix and the index; PIDToIndex removes the prefix
    /// again, giving the index back as a string.
    /// </summary>
    private string IndexToPID(int index) { return Util.AppendString(Util.AppendString(prefix, index)); }
    private string PIDToIndex(string pid) { return pid.Replace(prefix, string.Empty); }

    public void Purchase(int index)
    {
        if (curProcess != Process.Ready)
            return;

        if (SA_Singleton<AndroidInAppPurchaseManager>.instance != null)
        {
            // A product that is owned but not yet consumed is consumed first, and
            // OnProductConsumed then starts the purchase with the SKU it reports.
            if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(IndexToPID(index)))
            {
                curProcess = Process.Consuming;
                SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(IndexToPID(index));
            }
            else
            {
                curProcess = Process.Purchasing;
                SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(IndexToPID(index));
            }
        }
    }
    private void SendPurchase(string index, string message_json, string receipt, string signature)
    {
        curProcess = Process.Purchasing;

        WebController.Instance.SendPurchase(GetDeviceType(), index, message_json, receipt, signature, OnPurchased);
    }

    private void OnPurchased(object data)
    {
        if (CampMgr.Instance != null)
            CampMgr.Instance.SetPlayerData();

        SetReady();

        Res_InAppPurchase arg = data as Res_InAppPurchase;

        // The server returns the index as SKU, for example "12" becomes 12 and the product id
        // built from it is consumed; the state is already Ready, so OnProductConsumed ignores this
        // consume.
        if (arg.SKU != string.Empty)
        {
            int index = Convert.ToInt32(arg.SKU);
            if (index > 0)
                SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(IndexToPID(index));
        }
    }

    public void SetReady()
    {
        curProcess = Process.Ready;
    }

    public DeviceType GetDeviceType()
    {
        switch (UnityEngine.Application.platform)
        {
            case UnityEngine.RuntimePlatform.Android:
                return DeviceType.ANDROID;
            case UnityEngine.RuntimePlatform.IPhonePlayer:
                return DeviceType.IOS;
            default:
                return DeviceType.NONE;
        }
    }

    public string GetLocalizedPrice(int index)
    {
        GoogleProductTemplate product = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(IndexToPID(index));

        if (product != null)
            return product.price;

        return string.Empty;
    }

    private void OnProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            string index = PIDToIndex(result.purchase.SKU);

            // Android purchases carry the original JSON and a signature instead of a receipt, so
            // the receipt argument is empty.
            SendPurchase(index, result.purchase.originalJson, string.Empty, result.purchase.signature);

            SDataPremiumShop item = SystemDataMgr.Instance.PremiumMgr.Find(index);

            // Items missing from the premium table are still sent to the server but get no
            // transaction report.
            if (item != null)
                GameCore.SendTransaction(index, item.BuyPrice);
        }
        else
        {
            SetReady();
        }
    }

    private void OnProductConsumed(BillingResult result)
    {
        // Only a consume started by Purchase goes on to a purchase; consumes that arrive outside
        // Consuming change nothing.
        if (curProcess == Process.Consuming)
        {
            if (result.purchase != null)
            {
                curProcess = Process.Purchasing;

                SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(result.purchase.SKU);
            }
            else
            {
                SetReady();
            }
        }
    }

    private void OnBillingConnected(BillingResult result)
    {
        // One-shot handler: it unsubscribes on its first call, whether setup succeeded or not.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess)
        {
            SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();

            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
        }
    }

    private void OnRetrieveProductsFinised(BillingResult result)
    {
        // Also one-shot; only a successful retrieval makes purchases possible.
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

        if (result.isSuccess)
        {
            SetReady();
        }
    }
}
