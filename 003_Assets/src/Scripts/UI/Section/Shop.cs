/*
 * Handles premium shop purchases. BuyItem checks the price against the matching currency, then
 * sends the purchase, asks to confirm a gem purchase, or hands a real-money item to the in-app
 * purchase manager. cur_item remembers the item, so ConfirmBuyItem, AddBuyItem and the reward
 * panel can reuse it.
 */
using UnityEngine;
using BMNet;
using ES2Types;

public class Shop : Section 
{
	public ShopReward reward;
	public dfLabel item_info;

	private SDataPremiumShop cur_item;

	protected override void SetTitle()
	{
		CampMgr.Instance.SetTitle("SHOP");	
	}

	protected override void Clear()
	{
		this.cur_item = null;
	}
	
	public void BuyItem(SDataPremiumShop item)
	{
		var player = Player.Instance;
		if (player == null)
		{
			return;
		}
		
		if (item != null)
		{
			// cur_item is set even when funds are short, so a later AddBuyItem retries this same
			// item.
			this.cur_item = item;
			if (item.BuyType == TradeType.Bone)
			{
				if (player.Bone >= item.BuyPrice)
				{
					WebController.Instance.BuyPremiumItem(item.Index, this.OnBuyItem);
				}
				else 
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
				}
			}
			else if (item.BuyType == TradeType.Gold)
			{
				if (player.Gold >= item.BuyPrice)
				{
					WebController.Instance.BuyPremiumItem(item.Index, this.OnBuyItem);
				}
				else 
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
				}
			}
			else if (item.BuyType == TradeType.Gem)
			{
				if (player.Gem >= item.BuyPrice)
				{
					string[] str = { Util.LocalizedNameString("BUYITEM"), string.Format(Util.LocalizedContentsString("BUYITEM"), Util.LocalizedNameString(item.Index.ToString())), Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", item.BuyType)), item.BuyPrice)};
					// A gem purchase waits for the popup, and only a true answer lets
					// ConfirmBuyItem send the request.
					var popup = PopupMgr.AddPopup(PopupType.USEGEM, this.ConfirmBuyItem);
					popup.SetData<string[]>(str);
				}
				else  
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
				}
			}
			else if (item.BuyType == TradeType.Pay)
			{
				player.InAppPurchaseMgr.Purchase(item.Index);
			}
		}
	}

	public void AddBuyItem()
	{
		this.BuyItem(this.cur_item);
	}

	/// <summary>
	/// 	구매 응답.
	/// </summary>
	private void OnBuyItem<T>(T data)
	{
		CampMgr.Instance.SetPlayerData();
		var user = data as Res_PremiumShopBuyItem;
		// The reward panel opens only when the reply lists at least one reward item; player data
		// is refreshed either way.
		if (user.reward_items != null && user.reward_items.Count > 0)
		{
			this.reward.Set(this.cur_item, user.reward_items);
		}
	}

	/// <summary>
	///		구매 확인 응답.
	/// </summary>
	/// <param name="is_ok"></param>
	public void ConfirmBuyItem(bool is_ok)
	{
		if (is_ok)
		{
			WebController.Instance.BuyPremiumItem(this.cur_item.Index, this.OnBuyItem);
		}
	}
}
