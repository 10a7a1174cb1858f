/*
 * Fills the shop tab with one premium entry per shop row of the chosen category each time the tab
 * is selected. Each entry's named children get a name, a description, a price and an icon. Its
 * button binding hands the row to the scene's Shop when pressed.
 */
using System;
using System.Collections.Generic;
using BM;
using BMNet;
using UnityEngine;

public class ShopTabControl : TabControl
{
    private Shop shop;
    /// <summary>
    /// Set in the inspector. It picks which rows GetPremiumsByType returns, and defaults to Hair.
    /// </summary>
    public ItemType category = ItemType.Hair;

    public override void Wake()
    {
        shop = UnityEngine.Object.FindObjectOfType<Shop>();

        base.Wake();
    }

    public override void Select()
    {
        base.Select();

        // Entries are rebuilt on every selection. The inherited Unselect removes all children, so
        // switching tabs does not stack copies.
        SetList();
    }

    private void SetList()
    {
        GameObject element = ResourcesMgr.LoadResource("UI/Camp/PremiumItem") as GameObject;
        List<SDataPremiumShop> premiums = SystemDataMgr.Instance.PremiumMgr.GetPremiumsByType(category);
        for (int i = 0, max = premiums.Count; i < max; ++i)
        {
            SDataPremiumShop premium = premiums[i];

            dfControl prefab = control.AddPrefab(element);
            for (int j = 0, jmax = prefab.Controls.Count; j < jmax; ++j)
            {
                dfControl child = prefab.Controls[j];
                // Children are matched by name, and a child with any other name is left untouched.
                switch (child.name)
                {
                case "Name":
                    dfLabel name = child as dfLabel;
                    name.Text = Util.LocalizedNameString(premium.Index.ToString());
                    break;
                case "ItemInfo":
                    dfLabel info = child as dfLabel;
                    info.Text = Util.LocalizedContentsString(premium.Index.ToString());
                    break;
                case "Price":
                    dfLabel price = child as dfLabel;
                    // Pay rows show the store's localized price. Other buy types show a sprite
                    // named Icon_ plus the buy type, followed by the formatted BuyPrice.
                    if (premium.BuyType == TradeType.Pay)
                        price.Text = Player.Instance.InAppPurchaseMgr.GetLocalizedPrice(premium.Index);
                    else
                        price.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", premium.BuyType)), Util.ConvertNumberForm(premium.BuyPrice));
                    break;
                case "Icon":
                    dfSprite icon = child as dfSprite;
                    icon.SpriteName = premium.IconName;
                    break;
                }
            }
            ButtonDataBinding bind = prefab.GetComponentInChildren<ButtonDataBinding>();
            // Bound with object as the type argument. BuyItem casts the stored row back to
            // SDataPremiumShop.
            bind.binding += BuyItem<object>;
            bind.data = premium;
        }
    }

    private void BuyItem<T>(T data)
    {
        shop.BuyItem(data as SDataPremiumShop);
    }
}
