/*
 * Declares premium shop rows and the ComSDataPremiumShop component that lists them. BuyPrice is a
 * float here, unlike the int prices of items, and these rows have no secure copy.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using BMNet;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataPremiumShop
{
	public int				Index;
	public TradeType		BuyType;
	public float			BuyPrice;
	public ItemType			RewardType;
    public string			IconName;
}

public class ComSDataPremiumShop : MonoBehaviour 
{
	public string					fileName = "SystemData_PremiumShop.xls";
	public List<SDataPremiumShop>	dataInfoList = new List<SDataPremiumShop>();
}
