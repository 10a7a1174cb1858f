/*
 * Shows the quest-clear result popup. SetData fills the labels from the server response, the game
 * manager's recorder and the player's current totals, and it builds the comrade list and the
 * reward item entries. StartPopup chooses the first page, using the level_up flag that SetData
 * sets. The page delegate then steps through the level, rank, reward, comrade and items panels,
 * one step per button press or touch. OK and Cancel only reach the base popup once that chain has
 * ended.
 */
using BMNet;
using UnityEngine;

public class QuestSuccess : Popup
{
    public dfPanel level;
    public dfPanel rank;
    public dfPanel reward;
    public dfPanel comrade;
    public dfPanel items;
    public dfLabel clear_rank;

    public dfLabel clearTime;
    public dfLabel zeroDamage;
    public dfLabel killCount;
    public dfLabel portionCount;
    public dfLabel deadCount;
    public dfLabel ownGold;
    public dfLabel rewardGold;
    public dfLabel bonusGold;
    public dfLabel totalGold;
    public dfLabel ownEXP;
    public dfLabel rewardEXP;
    public dfLabel bonusEXP;
    public dfLabel totalEXP;
    public dfLabel ownBone;
    public dfLabel rewardBone;
    public dfLabel bonusBone;
    public dfLabel totalBone;
    public dfLabel companion_name;
    public dfLabel companion_level;
    public dfScrollPanel corrupts;

    public dfPanel rewardItems;
    public Coverflow coverflow;
    public dfLabel itemName;
    public dfLabel itemDescription;

    /// <summary>
    /// Set only in SetData, when the level before this quest's gains is lower than the current
    /// level; StartPopup reads it to add the level-up page.
    /// </summary>
    bool level_up;
    /// <summary>
    /// The step to run on the next input. Each step hides its panel, shows the next one and stores
    /// the step after it. Null means the items page is showing, and only then are OK and Cancel
    /// passed on.
    /// </summary>
    System.Action page;

    void LevelUp()
    {
        level.IsVisible = false;
        rank.IsVisible = true;
        page = Rank;
    }

    void Rank()
    {
        rank.IsVisible = false;
        reward.IsVisible = true;
        page = Reward;
    }

    void Reward()
    {
        reward.IsVisible = false;
        comrade.IsVisible = true;
        page = Comrade;
    }

    /// <summary>
    /// Last step of the chain; clearing page lets KeyUpdate, OnOK and OnCancel fall through to the
    /// base popup.
    /// </summary>
    void Comrade()
    {
        comrade.IsVisible = false;
        items.IsVisible = true;
        page = null;
    }

    /// <summary>
    /// True when joystick button 0 or 1 is released this frame, or when any touch began this frame.
    /// </summary>
    bool CheckInput()
    {
        if (Input.GetKeyUp(KeyCode.Joystick1Button0)
         || Input.GetKeyUp(KeyCode.Joystick1Button1))
        {
            return true;
        }

        Touch[] touches = Input.touches;
        for (int i = 0, length = touches.Length; i < length; ++i)
        {
            Touch touch = Input.touches[i];
            if (touch.phase == TouchPhase.Began)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears the player HUD before the base fade-in runs.
    /// </summary>
    protected override void FadeIn()
    {
        PlayerHUD.Instance.ClearHUD();
        base.FadeIn();
    }

    public override void SetData<T>(T data)
    {
        GameMgr gameMgr = Util.GetGameManager();
        // data must be a Res_SuccessQuest; otherwise the as-cast gives null and the first use of
        // res throws.
        Res_SuccessQuest res = data as Res_SuccessQuest;

        // Shows the ClearRankType member name for res.clear_rank.
        clear_rank.Text = System.Enum.GetName(typeof(ClearRankType), res.clear_rank);
        clearTime.Text = Util.ConvertDetailTimeString(gameMgr.ElapsedTime);
        // Reads SUCCESS only when the recorded damage is exactly zero.
        zeroDamage.Text = gameMgr.Recorder.Damage != 0 ? Util.LocalizedNameString("FAIL") : Util.LocalizedNameString("SUCCESS");
        killCount.Text = gameMgr.Recorder.KillCorrupts.Count.ToString();
        portionCount.Text = gameMgr.Recorder.UsePortionCount.ToString();
        deadCount.Text = gameMgr.Recorder.DeathCount.ToString();
        // Player gold already includes this quest's gains, so the earlier amount is found by
        // subtracting both. For example, Gold 1500, get_gold 300 and reward_gold 200 gives 1000.
        ownGold.Text = Util.ConvertNumberForm(Player.Instance.Gold - (res.get_gold + res.reward_gold));
        rewardGold.Text = Util.ConvertNumberForm(res.get_gold);
        bonusGold.Text = Util.ConvertNumberForm(res.reward_gold);
        totalGold.Text = Util.ConvertNumberForm(Player.Instance.Gold);

        // EXP is worked back the same way, and the level record found for that amount stands for
        // the level before the quest.
        long ownPlayerExp = Player.Instance.EXP - (res.get_exp + res.reward_exp);
        SecureSDataPlayer ownPlayer = SystemDataMgr.Instance.PlayerMgr.FindByExp(ownPlayerExp);
        SecureSDataPlayer curPlayer = Player.Instance.GetPlayerData();
        // Shows the EXP still needed to finish that level. For example, End_Exp 999 and
        // ownPlayerExp 900 gives 100.
        ownEXP.Text = Util.ConvertNumberForm((int)ownPlayer.End_Exp + 1 - ownPlayerExp);
        rewardEXP.Text = Util.ConvertNumberForm(res.get_exp);
        bonusEXP.Text = Util.ConvertNumberForm(res.reward_exp);
        // At the maximum level there is no next threshold, so the total shows 0.
        if (curPlayer.Level < Define.MaxPlayerLv)
        {
            totalEXP.Text = Util.ConvertNumberForm((int)curPlayer.End_Exp + 1 - Player.Instance.EXP);
        }
        else
        {
            totalEXP.Text = "0";
        }
        if (ownPlayer.Level < curPlayer.Level)
        {
            level_up = true;
        }

        ownBone.Text = Util.ConvertNumberForm(Player.Instance.Bone - (res.get_bone + res.reward_bone));
        rewardBone.Text = Util.ConvertNumberForm(res.get_bone);
        bonusBone.Text = Util.ConvertNumberForm(res.reward_bone);
        totalBone.Text = Util.ConvertNumberForm(Player.Instance.Bone);

        // Only the first companion is shown; with a null or empty list both companion labels are
        // hidden.
        if (res.companions != null && res.companions.Count > 0)
        {
            PvpComradeData comradeData = res.companions[0];
            companion_name.Text = comradeData.character_name;
            companion_level.Text = SystemDataMgr.Instance.PlayerMgr.FindByExp(comradeData.character_exp).Level.ToString();
        }
        else
        {
            companion_name.IsVisible = false;
            companion_level.IsVisible = false;
        }

        // 코럽트 오브젝트 생성
        GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/ComradeList") as GameObject;
        // Each corrupt adds one ComradeList prefab to the scroll panel. Its child controls are
        // matched by name, and children with other names are left unchanged.
        if (res.corrupts != null)
        {
            for (int i = 0, length = res.corrupts.Count; i < length; ++i)
            {
                PvpComradeData comradeData = res.corrupts[i];
                dfControl comradeControl = corrupts.AddPrefab(prefab);
                for (int j = 0, size = comradeControl.Controls.Count; j < size; ++j)
                {
                    dfControl control = comradeControl.Controls[j];
                    // label is null for a child that is not a dfLabel; it is only used in the two
                    // named cases.
                    dfLabel label = control as dfLabel;
                    string name = control.name;
                    switch (name)
                    {
                        case "ComradeName":
                            label.Text = comradeData.character_name;
                            break;
                        case "ComradeLevel":
                            label.Text = SystemDataMgr.Instance.PlayerMgr.FindByExp(comradeData.character_exp).Level.ToString();
                            break;
                    }
                }
            }
        }

        // Drop items, quest items and reward-quest items are added in that order to the same
        // rewardItems panel, so all three lists must be non-null.
        GameObject itemPrefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
        int count = res.get_items_drop.Count;
        for (int i = 0; i < count; ++i)
        {
            SetRewardItem(itemPrefab, res.get_items_drop[i]);
        }

        count = res.get_quest_Items.Count;
        for (int i = 0; i < count; ++i)
        {
            SetRewardItem(itemPrefab, res.get_quest_Items[i]);
        }

        count = res.get_reward_quest_Items.Count;
        for (int i = 0; i < count; ++i)
        {
            SetRewardItem(itemPrefab, res.get_reward_quest_Items[i]);
        }

        // The handler is added on every SetData call, so calling SetData twice would run
        // SelectReward twice per selection change.
        coverflow.SelectedIndexChanged += SelectReward;
        coverflow.Reset();
    }

    /// <summary>
    /// Adds one reward entry. The item definition found by item_index supplies the icon and grade
    /// sprites, and the localized name is keyed by the same index.
    /// </summary>
    void SetRewardItem(GameObject itemPrefab, ItemData item)
    {
        dfControl itemControl = rewardItems.AddPrefab(itemPrefab);
        SecureSDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
        for (int i = 0, size = itemControl.Controls.Count; i < size; ++i)
        {
            dfControl control = itemControl.Controls[i];
            string name = control.name;
            switch (name)
            {
                case "Name":
                    {
                        dfLabel data = control as dfLabel;
                        data.Text = Util.LocalizedNameString(item.item_index.ToString());
                    }
                    break;
                case "Count":
                    {
                        dfLabel data = control as dfLabel;
                        // The localized COUNT string is used as a format string, with item_count
                        // as its first argument.
                        data.Text = string.Format(Util.LocalizedContentsString("COUNT"), item.item_count);
                    }
                    break;
                case "Icon":
                    {
                        dfSprite data = control as dfSprite;
                        data.SpriteName = itemData.IconName;
                    }
                    break;
                case "IconBack":
                    {
                        dfSprite data = control as dfSprite;
                        data.SpriteName = Util.GetItemGradeIcon(itemData.Grade);
                    }
                    break;
            }
        }

        // The button keeps this item as its data and SetInformation as its binding, so the item's
        // name and description can be shown in the detail labels.
        ButtonDataBinding button = itemControl.GetComponent<ButtonDataBinding>();
        button.binding += SetInformation<object>;
        button.data = item;
    }
    
    /// <summary>
    /// Ignores both arguments and reads the selection from the coverflow. SendMessage calls any
    /// method named Send on the selected control's components.
    /// </summary>
    public void SelectReward(object control, int index)
    {
        dfControl selectedItem = coverflow.GetSelectedControl();
        if (selectedItem != null)
        {
            selectedItem.SendMessage("Send");
        }
    }
    
    /// <summary>
    /// data must be an ItemData. Its item_index, as a string, is the key into both the name and the
    /// contents localization tables.
    /// </summary>
    void SetInformation<T>(T data)
    {
        ItemData itemData = data as ItemData;
        itemName.Text = Util.LocalizedNameString(itemData.item_index.ToString());
        itemDescription.Text = Util.LocalizedContentsString(itemData.item_index.ToString());
    }

    /// <summary>
    /// Starts on the rank page with the others hidden; StartPopup may switch to the level page
    /// instead.
    /// </summary>
    protected override void SetPopupContents()
    {
        level.IsVisible = false;
        rank.IsVisible = true;
        reward.IsVisible = false;
        comrade.IsVisible = false;
        items.IsVisible = false;
    }

    /// <summary>
    /// When there is input and a step is pending, the step runs instead of the base handling.
    /// Without input, or once page is null, the base popup handles keys.
    /// </summary>
    protected override void KeyUpdate()
    {
        if (CheckInput() && page != null)
        {
            page();
        }
        else
        {
            base.KeyUpdate();
        }
    }

    /// <summary>
    /// With a level-up, the level page comes first and plays the level-up sound, and Rank follows.
    /// Otherwise the chain starts at Rank, keeping the rank page that SetPopupContents showed.
    /// </summary>
    protected override void StartPopup()
    {
        if (level_up)
        {
            page = LevelUp;
            level.IsVisible = true;
            rank.IsVisible = false;
            AudioController.Play("UI_LEVELUP");
        }
        else
        {
            page = Rank;
            level.IsVisible = false;
        }
        base.StartPopup();
    }

    /// <summary>
    /// OK is ignored until every page has been shown.
    /// </summary>
    public override void OnOK()
    {
        if (page == null)
        {
            base.OnOK();
        }
    }

    public override void OnCancel()
    {
        if (page == null)
        {
            base.OnCancel();
        }
    }
}
