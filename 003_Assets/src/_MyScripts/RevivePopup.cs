/*
 * Revive offer shown after the HUD is cleared. It lists reward items, the revives left and the gem
 * and gold prices, and counts down its duration. A gem or gold revive sends a UseConsumable
 * request with gameMgr.OnRevive as callback, restores the HUD and closes through OnOK, so the
 * receiver gets true; Cancel and timeout report false. The countdown only updates the label, while
 * the base StartPopup schedules the actual fade-out from the same duration.
 */
using System.Collections;
using System.Collections.Generic;
using BMNet;
using UnityEngine;

public class RevivePopup : Popup
{
    float remainTime;

    public dfLabel contents;
    public dfLabel gem_price;
    public dfLabel gold_price;
    public dfLabel timer;
    public dfPanel itemList;

    protected override void FadeIn()
    {
        PlayerHUD.Instance.ClearHUD();
        base.FadeIn();
    }

    public override void SetData<T>(T data)
    {
        // Adds one RewardItem row per entry; data must be a List<ItemData>. Each row's Name and
        // Count labels are filled, and its sprite is set from the item table's icon.
        GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
        List<ItemData> items = data as List<ItemData>;
        for (int i = 0, size = items.Count; i < size; ++i)
        {
            ItemData item = items[i];
            dfControl itemControl = itemList.AddPrefab(prefab);

            dfLabel[] labels = itemControl.GetComponentsInChildren<dfLabel>();
            for (int j = 0, length = labels.Length; j < length; ++j)
            {
                dfLabel label = labels[j];
                string name = label.name;
                switch (name)
                {
                    case "Name":
                        {
                            label.Text = Util.LocalizedNameString(item.item_index.ToString());
                        }
                        break;
                    case "Count":
                        {
                            label.Text = string.Format(Util.LocalizedContentsString("COUNT"), item.item_count);
                        }
                        break;
                }
            }

            dfSprite icon = itemControl.GetComponentInChildren<dfSprite>();
            SecureSDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            icon.SpriteName = itemData.IconName;
        }
    }

    protected override void SetPopupContents()
    {
        GameMgr gameMgr = Util.GetGameManager();
        // Revives left is the quest limit minus revives used; for example, 3 minus 1 shows 2.
        if (GameCore.IsInitialized)
        {
            contents.Text = string.Format(Util.LocalizedContentsString(popupData.Type.ToString()), GameMgr.quest_data.ReviveLimit - gameMgr.Recorder.ReviveCount);
        }
        else
        {
            contents.Text = string.Format(Util.LocalizedContentsString(popupData.Type.ToString()), "9999999");
        }

        remainTime = popupData.duration;
        timer.Text = Mathf.RoundToInt(remainTime).ToString();

        // Prices come from these two item entries; a balance below a price turns that label red.
        SecureSDataItem gemItem = SystemDataMgr.Instance.ItemMgr.Find(95001);
        SecureSDataItem goldItem = SystemDataMgr.Instance.ItemMgr.Find(95000);

        gem_price.Text = Util.SpriteMarkup("Icon_Gem") + Util.ConvertNumberForm(gemItem.BuyPrice);
        if (Player.Instance.Gem < gemItem.BuyPrice)
        {
            gem_price.Color = Color.red;
        }

        // A positive gameMgr.Revive makes the gold option free, matching the first branch of
        // GoldRevive.
        if (gameMgr.Revive > 0)
        {
            gold_price.Text = Util.SpriteMarkup("Icon_Gold") + Util.LocalizedNameString("FREE");
        }
        else
        {
            if (Player.Instance.Gold < goldItem.BuyPrice)
            {
                gold_price.Color = Color.red;
            }
            gold_price.Text = Util.SpriteMarkup("Icon_Gold") + Util.ConvertNumberForm(goldItem.BuyPrice);
        }
    }

    protected override void KeyUpdate()
    {
        // Button 2 reacts on press and can fire in the same frame as the checks below; button 0
        // buys with gold rather than acting as plain OK.
        if (Input.GetKeyDown(KeyCode.JoystickButton2))
        {
            GemRevive();
        }

        if (Input.GetKeyUp(KeyCode.Joystick1Button0))
        {
            GoldRevive();
        }
        else if (Input.GetKeyUp(KeyCode.Joystick1Button1))
        {
            OnCancel();
        }
    }

    IEnumerator CheckTime()
    {
        while (true)
        {
            // Decrements before showing, so the label drops to one less than the initial value at
            // once; at zero the loop stops and the label keeps showing 1.
            --remainTime;
            if (remainTime > 0)
            {
                timer.Text = Mathf.RoundToInt(remainTime).ToString();
            }
            else
            {
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    protected override void StartPopup()
    {
        StartCoroutine(CheckTime());
        base.StartPopup();
    }

    public void GemRevive()
    {
        // Requires interactivity, which also blocks a second purchase once the fade-out has
        // started.
        if (panel.IsInteractive
         && Player.Instance.Gem >= SystemDataMgr.Instance.ItemMgr.Find(95001).BuyPrice)
        {
            GameMgr gameMgr = Util.GetGameManager();
            WebController.Instance.UseConsumable(ItemType.Revive, TradeType.Gem, gameMgr.OnRevive<object>);

            // The revive buff is added locally right away, without waiting for the request's
            // callback.
            SecureSDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.Find(SkillType.ReviveBuff, 999);
            gameMgr.LocalPlayer.AddBuff(data);
            OnRevive();
        }
    }

    public void GoldRevive()
    {
        if (panel.IsInteractive)
        {
            GameMgr gameMgr = Util.GetGameManager();
            // Free revives are used first, with TradeType.None; otherwise gold is charged if there
            // is enough, or else a shortage toast appears and the popup stays open.
            if (gameMgr.Revive > 0)
            {
                WebController.Instance.UseConsumable(ItemType.Revive, TradeType.None, gameMgr.OnRevive<object>);
                OnRevive();
            }
            else if (Player.Instance.Gold >= SystemDataMgr.Instance.ItemMgr.Find(95000).BuyPrice)
            {
                WebController.Instance.UseConsumable(ItemType.Revive, TradeType.Gold, gameMgr.OnRevive<object>);
                OnRevive();
            }
            else
            {
                PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
            }
        }
    }

    public void OnRevive()
    {
        PlayerHUD.Instance.VisibleHUD();
        OnOK();
    }

    /// <summary>
    /// Restores the HUD that FadeIn cleared, since closing directly skips OnRevive.
    /// </summary>
    public override void CancelPopup()
    {
        PlayerHUD.Instance.VisibleHUD();
        PopupMgr.ClosePopup(this);
    }
}
