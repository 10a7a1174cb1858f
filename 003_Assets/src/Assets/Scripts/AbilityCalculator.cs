/*
 * Combines equipment into one SecureAbility and turns its skill values into final combat stats.
 * GetAbility adds each item's base ability to a running total. It also pools skill points from
 * every item and its socketed gems into a single dictionary. Only after all items are read does it
 * turn those totals into skill levels and add the matching skill abilities once. The Get* stat
 * methods then read that total. Most of them treat a skill value as a bonus in units of 1/10000.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AbilityCalculator
{
    /// <summary>
    /// The threshold for a skill level is tested against points pooled across all items, not per
    /// item. For example, two items with 20 points each in one type give 40 points and reach level
    /// 1, though neither would alone.
    /// </summary>
    public static SecureAbility GetAbility(List<BMNet.InventoryData> items)
    {
        var result = new SecureAbility();
        var skills_point = new Dictionary<SkillType, int>();

        for (var i=0;i<items.Count;++i)
        {
            var item = items[i];
            result.Add(GetItemAbility(item));
            GetSkillPoint(item, ref skills_point);
        }
        result.Add(GetSkillAbility(skills_point));

        return result;
    }

    public static SecureAbility GetAbility(List<BMNet.WearItemData> items)
    {
        var result = new SecureAbility();
        var skills_point = new Dictionary<SkillType, int>();

        for (var i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            result.Add(GetItemAbility(item));
            GetSkillPoint(item, ref skills_point);
        }
        result.Add(GetSkillAbility(skills_point));

        return result;
    }

    /// <summary>
    /// Copies the item's lookup ability into a new SecureAbility rather than returning the lookup
    /// object itself.
    /// </summary>
    public static SecureAbility GetItemAbility(SecureSDataItem item)
    {
        var result = new SecureAbility();
        result.Init(item.Lookup.Ability);
        return result;
    }

    public static SecureAbility GetItemAbility(BMNet.InventoryData item)
    {
        var result = new SecureAbility();
        var data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
        result.Init(data.Lookup.Ability);
        return result;
    }

    public static SecureAbility GetItemAbility(BMNet.WearItemData item)
    {
        var result = new SecureAbility();
        var data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
        result.Init(data.Lookup.Ability);
        return result;
    }

    /// <summary>
    /// Turns pooled points into a level: 100 or more is level 3, 60–99 is level 2, 30–59 is level
    /// 1, and below 30 gives nothing. For example, 75 points gives level 2. If the manager has no
    /// entry for a type and level, that type adds nothing. Each matched skill's ability is summed
    /// into one result.
    /// </summary>
    static SecureAbility GetSkillAbility(Dictionary<SkillType, int> skills_point)
    {
        var skillDatas = new List<SecureSDataSkill>();

        foreach (KeyValuePair<SkillType, int> skill_type_point in skills_point)
        {
            int level = 0;
            if (skill_type_point.Value >= 100)
            {
                level = 3;
            }
            else if (skill_type_point.Value >= 60)
            {
                level = 2;
            }
            else if (skill_type_point.Value >= 30)
            {
                level = 1;
            }

            if (level > 0)
            {
                var skillData = SystemDataMgr.Instance.PlayerSkillMgr.Find(skill_type_point.Key, level);
                if (skillData != null)
                {
                    skillDatas.Add(skillData);
                }
            }
        }

        SecureAbility ability = new SecureAbility();
        skillDatas.ForEach(skill => {ability.Add(skill.Ability); });

        return ability;
    }
    
    /// <summary>
    /// Reads only the first three SkillPoints entries of the item. Entries whose type is None or
    /// whose value is zero or negative are skipped. A type seen before is added to its running
    /// total; a new type is inserted.
    /// </summary>
    public static void GetSkillPoint(SecureSDataItem item, ref Dictionary<SkillType, int> skills_point)
    {
        for (var index = 0; index < 3; ++index)
        {
            var skill_point = item.Lookup.SkillPoints[index];
            if (skill_point.Type != SkillType.None && skill_point.Value > 0)
            {
                if (skills_point.ContainsKey(skill_point.Type))
                {
                    skills_point[skill_point.Type] += skill_point.Value;
                }
                else
                {
                    skills_point.Add(skill_point.Type, skill_point.Value);
                }
            }
        }
    }
    
    /// <summary>
    /// First adds the item's own skill points, then each socketed gem's points. Socket indexes past
    /// 2 leave item_id at 0, so only the first three sockets can contribute. An id of 0 means an
    /// empty socket. A gem adds only its first SkillPoints entry.
    /// </summary>
    public static void GetSkillPoint(BMNet.InventoryData item, ref Dictionary<SkillType, int> skills_point)
    {
        var item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
        GetSkillPoint(item_data, ref skills_point);

        for (var socket_index = 0; socket_index < item_data.MaxGemSocket; ++socket_index)
        {
            int item_id = 0;
            switch (socket_index)
            {
                case 0: item_id = item.item_socket1; break;
                case 1: item_id = item.item_socket2; break;
                case 2: item_id = item.item_socket3; break;
            }

            if (item_id == 0)
                continue;

            var gem_item_data = SystemDataMgr.Instance.ItemMgr.Find(item_id);
            var skill_point = gem_item_data.Lookup.SkillPoints[0];
            if (skills_point.ContainsKey(skill_point.Type))
            {
                skills_point[skill_point.Type] += skill_point.Value;
            }
            else
            {
                skills_point.Add(skill_point.Type, skill_point.Value);
            }
        }
    }
        
    /// <summary>
    /// Same as the inventory overload, except it always checks three sockets instead of the item's
    /// MaxGemSocket.
    /// </summary>
    public static void GetSkillPoint(BMNet.WearItemData item, ref Dictionary<SkillType, int> skills_point)
    {
        var item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
        GetSkillPoint(item_data, ref skills_point);

        for (var socket_index = 0; socket_index < 3; ++socket_index)
        {
            int item_id = 0;
            switch (socket_index)
            {
                case 0: item_id = item.item_socket1; break;
                case 1: item_id = item.item_socket2; break;
                case 2: item_id = item.item_socket3; break;
            }

            if (item_id == 0)
                continue;

            var gem_item_data = SystemDataMgr.Instance.ItemMgr.Find(item_id);
            var skill_point = gem_item_data.Lookup.SkillPoints[0];
            if (skills_point.ContainsKey(gem_item_data.Lookup.SkillPoints[0].Type))
            {
                skills_point[skill_point.Type] += skill_point.Value;
            }
            else
            {
                skills_point.Add(skill_point.Type, skill_point.Value);
            }
        }
    }

    /// <summary>
    /// The skill value is a per-10000 bonus. For example, with Max_HP 400 and AddMaxHP 2500, the
    /// result is 400 × 1.25 = 500.
    /// </summary>
    public static float GetMaxHP(SecureSDataPlayer player, SecureAbility ability)
    {
        return player.Max_HP * (1.0f + ability.GetSkillValue(SkillType.AddMaxHP) * 0.0001f);
    }

    public static float GetMaxST(SecureSDataPlayer player, SecureAbility ability)
    {
        return player.Max_ST * (1.0f + ability.GetSkillValue(SkillType.AddMaxST) * 0.0001f);
    }

    public static float GetAttackPower(SecureAbility ability)
    {
        return ability.AttackPower * (1.0f + ability.GetSkillValue(SkillType.AddAttackPower) * 0.0001f);
    }

    /// <summary>
    /// An element not listed here returns 0. Each element scales the shared ElementPower by its own
    /// bonus skill.
    /// </summary>
    public static float GetElementPower(ElementType element, SecureAbility ability)
    {
        var power = 0f;
        switch (element)
        {
            case ElementType.Fire: power = ability.ElementPower * (1.0f + ability.GetSkillValue(SkillType.AddFirePower) * 0.0001f); break;
            case ElementType.Wind:  power = ability.ElementPower * (1.0f + ability.GetSkillValue(SkillType.AddWindPower) * 0.0001f); break;
            case ElementType.Electronic: power = ability.ElementPower * (1.0f + ability.GetSkillValue(SkillType.AddElectronicPower) * 0.0001f); break;
            case ElementType.Darkness: power = ability.ElementPower * (1.0f + ability.GetSkillValue(SkillType.AddDarknessPower) * 0.0001f); break;
        }
        return power;
    }

    public static float GetAbnormalPower(AbnormalType abnormal, SecureAbility ability)
    {
        var power = 0f;
        switch (abnormal)
        {
            case AbnormalType.Stun: power = ability.AbnormalPower * (1.0f + ability.GetSkillValue(SkillType.AddStunPower) * 0.0001f); break;
            case AbnormalType.Weak: power = ability.AbnormalPower * (1.0f + ability.GetSkillValue(SkillType.AddWeakPower) * 0.0001f); break;
            case AbnormalType.Poison: power = ability.AbnormalPower * (1.0f + ability.GetSkillValue(SkillType.AddPoisonPower) * 0.0001f); break;
            case AbnormalType.Explosion: power = ability.AbnormalPower * (1.0f + ability.GetSkillValue(SkillType.AddExplosionPower) * 0.0001f); break;
        }
        return power;
    }

    /// <summary>
    /// Unlike the multiplier stats, the skill value is truncated to int and added directly to the
    /// rate.
    /// </summary>
    public static int GetCriticalRate(SecureAbility ability)
    {
        return (ability.CriticalRate + (int)ability.GetSkillValue(SkillType.AddCriticalRate));
    }

    public static float GetDefensePower(SecureAbility ability)
    {
        return ability.DefensePower * (1.0f + ability.GetSkillValue(SkillType.AddDefensePower) * 0.0001f);
    }

    /// <summary>
    /// Resist adds the skill value as a flat amount with no 1/10000 scaling. The base resist is
    /// truncated to int first. A type not listed gives 0.
    /// </summary>
    public static float GetResist(ElementType type, SecureAbility ability)
    {
        var resist = 0f;
        switch (type)
        {
            case ElementType.Fire: resist = (int)ability.FireResist + ability.GetSkillValue(SkillType.AddFireResist); break;
            case ElementType.Wind: resist = (int)ability.WindResist + ability.GetSkillValue(SkillType.AddWindResist); break;
            case ElementType.Electronic: resist = (int)ability.ElectronicResist + ability.GetSkillValue(SkillType.AddElectronicResist); break;
            case ElementType.Darkness: resist = (int)ability.DarknessResist + ability.GetSkillValue(SkillType.AddDarknessResist); break;
        }
        return resist;
    }

    /// <summary>
    /// Returns a fraction rather than a multiplier. For example, a value of 5000 gives 0.5; a type
    /// not listed gives 0.
    /// </summary>
    public static float GetAbnormalImmune(AbnormalType abnormal, SecureAbility ability)
    {
        var immune= 0f;
        switch (abnormal)
        {
            case AbnormalType.Stun: immune = ability.GetSkillValue(SkillType.AddStunImmune) * 0.0001f; break;
            case AbnormalType.Weak: immune = ability.GetSkillValue(SkillType.AddWeakImmune) * 0.0001f; break;
            case AbnormalType.Poison: immune = ability.GetSkillValue(SkillType.AddPoisonImmune) * 0.0001f; break;
            case AbnormalType.Explosion: immune = ability.GetSkillValue(SkillType.AddExplosionImmune) * 0.0001f; break;
        }
        return immune;
    }

    public static float GetBerserker(SecureAbility ability)
    {
        return ability.GetSkillValue(SkillType.Berserker) * 0.0001f;
    }
}
