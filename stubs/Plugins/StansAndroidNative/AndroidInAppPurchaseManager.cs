// Stand-in for Stan's Assets Android Native (Google Play in-app billing): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleProductTemplate
{
	public string SKU;
	public string price = string.Empty;

	public GoogleProductTemplate(string sku)
	{
		SKU = sku;
	}
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public string originalJson;
	public string signature;
}

public class BillingResult
{
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;

	public bool isSuccess { get { return response == 0; } }

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}
}

public class AndroidInventory
{
	public Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();
	public Dictionary<string, GooglePurchaseTemplate> purchases = new Dictionary<string, GooglePurchaseTemplate>();

	public bool IsProductPurchased(string sku)
	{
		return purchases.ContainsKey(sku);
	}

	public GoogleProductTemplate GetProductDetails(string sku)
	{
		GoogleProductTemplate product;
		products.TryGetValue(sku, out product);
		return product;
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public const int BILLING_RESPONSE_RESULT_OK = 0;
	public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
	public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

	// the store's price string for every product
	public static string storePrice = "$0.99";

	// billing answers unpaid: only a test's own call may pay for one purchase of a product
	private static List<string> paidSkus = new List<string>();
	public static void SetTestPurchase(string sku) { paidSkus.Add(sku); }

	public static event Action<BillingResult> ActionBillingSetupFinished = delegate {};
	public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate {};
	public static event Action<BillingResult> ActionProductPurchased = delegate {};
	public static event Action<BillingResult> ActionProductConsumed = delegate {};

	public AndroidInventory inventory = new AndroidInventory();

	public void addProduct(string sku)
	{
		if(!inventory.products.ContainsKey(sku))
			inventory.products.Add(sku, new GoogleProductTemplate(sku));
	}

	/// <summary>
	/// The key is ignored and setup always reports OK; the plugin hands it to Google Play billing
	/// to verify purchases.
	/// </summary>
	public void loadStore(string base64EncodedPublicKey)
	{
		Debug.Log("AndroidInAppPurchaseManager: loadStore");
		Later(() => ActionBillingSetupFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Setup successful.")));
	}

	public void retrieveProducDetails()
	{
		Debug.Log("AndroidInAppPurchaseManager: retrieveProducDetails (" + inventory.products.Count + " products)");
		Later(() => {
			foreach(GoogleProductTemplate product in inventory.products.Values)
				product.price = storePrice;
			ActionRetrieveProducsFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Inventory refresh done."));
		});
	}

	public void purchase(string sku)
	{
		if(!paidSkus.Remove(sku))
		{
			Debug.Log("AndroidInAppPurchaseManager: purchase " + sku + ": not paid");
			Later(() => ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_USER_CANCELED, "User canceled.")));
			return;
		}

		Debug.Log("AndroidInAppPurchaseManager: purchase " + sku + ": paid");
		GooglePurchaseTemplate purchase = new GooglePurchaseTemplate();
		purchase.SKU = sku;
		// A made-up receipt with only productId and purchaseState and an empty signature, where
		// Google Play returns the full signed purchase data.
		purchase.originalJson = "{\"productId\":\"" + sku + "\",\"purchaseState\":0}";
		purchase.signature = string.Empty;
		inventory.purchases[sku] = purchase;
		Later(() => ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Success", purchase)));
	}

	public void consume(string sku)
	{
		GooglePurchaseTemplate purchase;
		inventory.purchases.TryGetValue(sku, out purchase);
		Debug.Log("AndroidInAppPurchaseManager: consume " + sku + (purchase != null ? "" : ": not owned"));
		if(purchase == null)
		{
			Later(() => ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, "Item not owned.")));
			return;
		}

		inventory.purchases.Remove(sku);
		Later(() => ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Success", purchase)));
	}
}
