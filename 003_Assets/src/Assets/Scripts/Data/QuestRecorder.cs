/*
 * Collects statistics for one play session: dropped items merged by item index, damage and kill
 * tallies keyed by corrupt serial number, kills per monster index, and counters for deaths,
 * revives, back and part attacks, buffs, object breaks, potions, skills and treasure boxes. Most
 * Add and On methods also forward an achievement subject to Player.Instance.AchievementMgr, and
 * skip that step while the manager is null. Every collection property except DropItems returns the
 * live collection, so callers see later updates.
 */
using System;
using System.Collections.Generic;
using BMNet;

public class QuestRecorder
{
    Dictionary<int, ItemData> drop_items = new Dictionary<int, ItemData>();
    public List<ItemData> DropItems
    {
        get
        {
            // Builds a new list on each read and sorts it by item grade from highest to lowest, by
            // negating the comparison. Grades 3, 1 and 2 come out as 3, 2, 1. List.Sort is not
            // stable, so the order of equal grades is not fixed.
            List<ItemData> list = GlobalParser.ToList(drop_items);
            list.Sort(delegate(ItemData x, ItemData y)
                {
                    SecureSDataItem xItem = SystemDataMgr.Instance.ItemMgr.Find(x.item_index);
                    SecureSDataItem yItem = SystemDataMgr.Instance.ItemMgr.Find(y.item_index);

                    return -xItem.Grade.CompareTo(yItem.Grade);
                }
            );

            return list;
        }
    }

    List<long> key_corrupts = new List<long>();
    public List<long> Key_Corrupt
    {
        get { return key_corrupts; }
    }

    float damage;
    public float Damage
    {
        get { return damage; }
    }

    int reviveCount;
    public int ReviveCount { get { return reviveCount; } }
    int deathCount;
    public int DeathCount
    {
        get { return deathCount; }
    }

    int backAttackCount;
    public int BackAttackCount { get { return backAttackCount; } }
    int partAttackCount;
    public int PartAttackCount { get { return partAttackCount; } }
    int buffCount;
    public int BuffCount { get { return buffCount; } }
    int objectBreakCount;
    public int ObjectBreakCount { get { return objectBreakCount; } }
    int usePortionCount;
    public int UsePortionCount { get { return usePortionCount; } }
    int useSkillCount;
    public int UseSkillCount { get { return useSkillCount; } }
    int openTresureBox;
    public int OpenTresureBoxCount { get { return openTresureBox; } }

    Dictionary<long, float> damageByCorrupts = new Dictionary<long, float>();
    public Dictionary<long, float> DamageByCorrupts
    {
        get
        {
            return damageByCorrupts;
        }
    }

    Dictionary<long, int> killedByCorrupts = new Dictionary<long, int>();
    public Dictionary<long, int> KilledByCorrupts
    {
        get
        {
            return killedByCorrupts;
        }
    }

    List<long> killCorrupts = new List<long>();
    public List<long> KillCorrupts
    {
        get
        {
            return killCorrupts;
        }
    }

    Dictionary<int, int> killMonsters = new Dictionary<int, int>();
    public Dictionary<int, int> KillMonsters
    {
        get
        {
            return killMonsters;
        }
    }

    List<long> summonCompanions = new List<long>();
    public List<long> SummonComapnions
    {
        get
        {
            return summonCompanions;
        }
    }

    public QuestRecorder()
    {
        drop_items.Clear();
        damageByCorrupts.Clear();
        killedByCorrupts.Clear();
        killCorrupts.Clear();
        summonCompanions.Clear();
    }


    public void AddKeyCorrupt(long sn)
    {
        // Each serial number is recorded once, no matter how often it is reported.
        if (!key_corrupts.Contains(sn))
        {
            key_corrupts.Add(sn);
        }
    }

    public void AddDamageByCorrupt(long sn, float damage)
    {
        // Zero or negative damage is ignored, so each total sums only positive hits.
        if (damage <= 0f)
        {
            return;
        }

        if (damageByCorrupts.ContainsKey(sn))
        {
            damageByCorrupts[sn] += damage;
        }
        else
        {
            damageByCorrupts.Add(sn, damage);
        }
    }

    public void AddKilledByCorrupt(long sn)
    {
        if (killedByCorrupts.ContainsKey(sn))
        {
            killedByCorrupts[sn]++;
        }
        else
        {
            killedByCorrupts.Add(sn, 1);
        }
    }

    public void AddKillCorrupt(long sn)
    {
        // The serial is stored once, but the KillCorrupt achievement count goes up on every call,
        // repeats included.
        if(!killCorrupts.Contains(sn))
        {
            killCorrupts.Add(sn);
        }

        AddAchievementCount(AchievementSubject.KillCorrupt);
    }

    public void AddKillMonster(int index)
    {
        if (killMonsters.ContainsKey(index))
        {
            killMonsters[index]++;
        }
        else
        {
            killMonsters.Add(index, 1);
        }

        AchievementMgr _achievementMgr = Player.Instance.AchievementMgr;
        if (_achievementMgr != null)
        {
            // Monster kills go to the achievement manager through OnKillMonster with the monster
            // index, not through the generic subject counter.
            _achievementMgr.OnKillMonster(index);
        }
    }

    public void AddSummonCompanion(long sn)
    {
        if (!summonCompanions.Contains(sn))
        {
            summonCompanions.Add(sn);
        }

        AddAchievementCount(AchievementSubject.Summon);
    }

    public void PickupDropItems(List<ItemData> drop_item)
    {
        for (int i = 0, iCnt = drop_item.Count; i < iCnt; i++)
        {
            ItemData info = drop_item[i];

            // Entries with item index 0 are skipped.
            if (info.item_index == 0) 
                continue;
            
            ItemData ii = null;
            // The first ItemData for an index is stored as given, and later counts are added into
            // that same object. Two drops of index 5 with counts 2 and 3 leave one entry with
            // count 5, and the caller's first object now holds that total.
            if (drop_items.TryGetValue(info.item_index, out ii))
            {
                ii.item_count += info.item_count;
            }
            else
            {
                drop_items.Add(info.item_index, info);                
            }
        }
    }

    public void OnPlayerDie()
    {
        deathCount++;

        AddAchievementCount(AchievementSubject.Die);
    }

    public void OnPlayerDamage(float damage)
    {
        // Adds any value, with no sign check, unlike AddDamageByCorrupt.
        this.damage += damage;
    }

    public void OnPlayerRevive()
    {
        reviveCount++;

        AddAchievementCount(AchievementSubject.Revive);
    }

    public void OnBackAttack()
    {
        backAttackCount++;

        AddAchievementCount(AchievementSubject.BackAttack);
    }

    public void OnPartAttack()
    {
        partAttackCount++;

        AddAchievementCount(AchievementSubject.PartsBreak);
    }

    public void OnBuff()
    {
        buffCount++;

        AddAchievementCount(AchievementSubject.Buff);
    }

    public void OnObjectBreak()
    {
        objectBreakCount++;

        AddAchievementCount(AchievementSubject.ObjectBreak);
    }

    public void OnUsePortion()
    {
        usePortionCount++;

        AddAchievementCount(AchievementSubject.UsePotion);
    }

    public void OnUseSkill()
    {
        useSkillCount++;

        AddAchievementCount(AchievementSubject.UseSkill);
    }

    public void OnOpenTresureBox()
    {
        openTresureBox++;

        AddAchievementCount(AchievementSubject.GetTreasureBox);
    }

    /// <summary>
    /// Does nothing while AchievementMgr is null, that is before Init or when GameCore was not yet
    /// initialized.
    /// </summary>
    void AddAchievementCount(AchievementSubject subject)
    {
        AchievementMgr _achievementMgr = Player.Instance.AchievementMgr;
        if (_achievementMgr != null)
        {
            _achievementMgr.AddAchievementCount(subject);
        }
    }
}
