/*
 * Keeps one lazily created player record: currencies, experience, rank, hide time, quests and the
 * inventory, achievement and in-app purchase managers. Init fills it from the server's
 * CharacterData and RankData, equips the worn items through InvenMgr, and creates the
 * AchievementMgr only when GameCore is already initialized. Level is never stored on its own: it
 * is looked up from experience in the SystemDataMgr player table each time EXP is assigned. The
 * weapon queries read the item in the Weapons slot from the item table, and return None or 0 when
 * that slot is empty.
 */
using System;
using System.Collections.Generic;
using BMNet;

public class Player
{
    // 플레이어 인스턴스.
    private static Player m_Instance;
    public static Player Instance
    {
        get
        {
            // Created on the first access and returned on every later access, so all callers share
            // one record.
            if (m_Instance == null)
            {
                m_Instance = new Player();
            }

            return m_Instance;
        }
    }
    
    // 계정 정보.
    private string name = string.Empty;         // 이름.

    // 재화.
    private int gem = 0;                        // 젬.
    public int Gem
    {
        get
        {
            return gem;
        }
        set
        {
            try
            {
                gem = value;
                if (gem < 0)
                {
                }
            }
            catch (OverflowException e)
            {        
            }
        }
    }

    private int gold = 0;
    public int Gold
    {
        get
        {
            return gold;
        }
        set
        {
            try
            {
                gold = value;

                if (gold < 0)
                {
                }
            }
            catch (OverflowException e)
            {
            }
        }
    }

    private long exp = 0;                       
    public long EXP
    {
        get
        {
            return exp;
        }
        set
        {        
            exp = value;
            // Level is recomputed from the player-table row that matches the new experience, so
            // EXP can only be assigned after SystemDataMgr has its player data.
            level = (int)GetPlayerData().Level;
        }
    }
    public string Name
    {
        get
        {
            return name;
        }
    }
    private bool blood_pact = false;
    public bool BLOODPACT
    {
        get
        {
            return blood_pact;
        }
        set
        {
            blood_pact = value;
        }
    }
    private int bone = 0;                       // 뼈다구(=무과금화폐)
    public int Bone
    {
        get
        {
            return bone;
        }
        set
        {
            try
            {
                bone = value;
                if (bone < 0)
                {
                }
            }
            catch (OverflowException e)
            {
            }
        }
    }

    public float LocalizedEXP
    {
        get
        {
            SecureSDataPlayer playerData = GetPlayerData();
            // Gives the progress within the current level as a fraction; End_Exp is inclusive,
            // hence the +1. Example: Start_Exp 100, End_Exp 199 and EXP 150 give 50 / 100 = 0.5.
            return (float)(EXP - (int)playerData.Start_Exp) / (float)((int)playerData.End_Exp + 1 - (int)playerData.Start_Exp);
        }
    }

    private InventoryMgr inventoryMgr = new InventoryMgr();

    private int level = 0;
    public int Level
    {
        get
        {
            return level;
        }
    }

    private DateTime hideTime = DateTime.Now;
    public DateTime HideTime
    {
        get { return hideTime; }
        // Stored as local time so that IsHiding compares it against DateTime.Now on the same
        // clock.
        set { hideTime = value.ToLocalTime(); }
    }

    public bool IsHiding
    {
        get
        {
            // True only while the current time is still earlier than hideTime.
            return (DateTime.Now >= hideTime) ? false : true;
        }
    }

    private bool firstLogin = false;
    public bool FirstLogin
    {
        get
        {
            // Reading is one-shot: the stored value is returned and the flag is reset, so a second
            // read returns false until the setter runs again.
            bool ret = firstLogin;
            firstLogin = false;

            // Local 이니까 true로 보내주고 다시 초기화.
            return ret;
        }
        set
        {
            firstLogin = value;
        }
    }

    private byte rank = 0;
    public byte Rank
    {
        get
        {
            return rank;
        }
    }

    private long rank_point = 0;
    public long RankPoint
    {
        get
        {
            return rank_point;
        }
        set
        {
            rank_point = value;
        }
    }
    public InventoryMgr InvenMgr
    {
        get
        {
            return inventoryMgr;
        }
    }

    private List<MyQuestData> quests;

    public List<MyQuestData> Quests
    {
        get { return quests; }
    }

    public bool new_recipe = false;     // 새로운 레시피.
    public bool new_post = false;       // 새로운 우편.
    public bool new_friend = false;     // 새로운 친구신청.
    public bool have_friend = false;    // 친구 신청 기능.

    /// <summary>
    /// Stays null until Init runs with GameCore initialized; QuestRecorder null-checks it before
    /// every use.
    /// </summary>
    AchievementMgr achievementMgr;

    public AchievementMgr AchievementMgr
    {
        get
        {
            return achievementMgr;
        }
    }

    InAppPurchaseMgr inAppPurchaseMgr = new InAppPurchaseMgr();
    public InAppPurchaseMgr InAppPurchaseMgr
    {
        get
        {
            return inAppPurchaseMgr;
        }
    }

    public void Init(CharacterData info, RankData rank, List<MyAchievementData> myachievements_info, string store_key)
    {
        blood_pact = info.bloodpact;
        // Assigned through the property so the server time is converted to local time.
        this.HideTime = info.bp_hide_end_date;
        this.Gold = info.character_gold;
        this.Bone = info.character_bone;
        // Set through EXP rather than the field so that level is recomputed from the table.
        this.EXP = info.character_exp;
        this.name = info.character_name;

        // A null rank leaves the previous rank and rank points untouched.
        if (rank != null)
        {
            this.rank = rank.rank;
            this.rank_point = rank.rank_point;
        }

        List<WearItemData> list = info.wear_item;
        for (int i = 0, iCnt = list.Count; i < iCnt; i++)
        {
            WearItemData item = list[i];

            // A worn item is equipped only if SetItem accepts it, and each one is added with a
            // count of 1.
            if (InvenMgr.SetItem(item.inven_sn, item.item_index, 1,item.item_socket1, item.item_socket2, item.item_socket3))
            {
                InvenMgr.EquipItem(item.inven_sn);
            }
        }

        if(GameCore.IsInitialized) {
            achievementMgr = new AchievementMgr();
            achievementMgr.Init(myachievements_info);
        }

        if(inAppPurchaseMgr != null) {
            inAppPurchaseMgr.Init(store_key);
        }
    }

    public void NewGame()
    {
    }

    public void EndGame()
    {
    }

    public SecureSDataPlayer GetPlayerData()
    {
        return SystemDataMgr.Instance.PlayerMgr.FindByExp(exp);
    }

    public void GetAbility(out SecureAbility ability)
    {
        ability = AbilityCalculator.GetAbility(InvenMgr.GetEquippedItems());
    }

    public ElementType GetElementType()
    {
        // Returns ElementType.None when nothing is in the Weapons slot; otherwise returns the
        // element of the item-table entry.
        InventoryData inven = InvenMgr.GetEquippedItem(EquipSlot.Weapons);
        if (inven != null)
        {
            SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
            return item.Lookup.ElementType;
        }

        return ElementType.None;
    }

    public AbnormalType GetAbnormalType()
    {
        InventoryData inven = InvenMgr.GetEquippedItem(EquipSlot.Weapons);
        if (inven != null)
        {
            SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
            return item.Lookup.AbnormalType;
        }

        return AbnormalType.None;
    }
    
    public ItemType GetWeaponType()
    {
        InventoryData inven = inventoryMgr.GetEquippedItem(EquipSlot.Weapons);
        if (inven == null)
        {
            return ItemType.None;
        }
        SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
        return item.Type;
    }

    public int GetGuardLevel()
    {
        InventoryData inven = InvenMgr.GetEquippedItem(EquipSlot.Weapons);
        if (inven != null)
        {
            SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
            return (int)item.Lookup.GuardLevel;
        }

        return 0;
    }

    /// <summary>
    /// Adds with overflow checking. On overflow the exception is caught and after keeps the old
    /// value, so gold is left unchanged; for example, int.MaxValue plus 1 stays at int.MaxValue.
    /// The Gold setter is bypassed.
    /// </summary>
    public void AddGold(int add)
    {
        int after = gold;
        try
        {
            after = checked(gold + add);
        }
        catch (OverflowException e)
        {
        }

        gold = after;
    }

    /// <summary>
    /// Same overflow handling as AddGold, but the result goes through the EXP setter so that Level
    /// follows the new experience.
    /// </summary>
    public void AddExp(long add)
    {
        long after = EXP;
        try
        {
            after = checked(EXP + add);
        }
        catch (OverflowException e)
        {
        }

        EXP = after;
    }

    public void ClearQuests()
    {
        // Clears the list in place before dropping it, so any other holder of the list given to
        // SetQuests also sees it empty.
        if (quests != null)
        {
            quests.Clear();
        }

        quests = null;
    }

    /// <summary>
    /// Keeps the caller's list reference, not a copy.
    /// </summary>
    public void SetQuests(List<MyQuestData> quests)
    {
        this.quests = quests;
    }
}
