/*
 * Runs a trigger area that applies a damage affect to living targets entering it. Its stats come
 * from the monster entry at monsterIndex, scaled by the current player's level. Reset fills the
 * fixed affect data that every affect created here uses.
 */
using UnityEngine;
using System;

using Com.Noodle;
using Com.Noodle.Graphics;

public class ZoneController : MoveController
{
    public int monsterIndex;
    protected SecureSDataAffect affectData = new SecureSDataAffect();

    protected override void Init()
    {
        base.Init();
        
        // Turning the collider into a trigger lets the zone detect targets without blocking them.
        if (cachedCollider != null)
        {
            cachedCollider.isTrigger = true;
            cachedCollider.enabled = true;
        }
    }

    protected override void Reset()
    {
        SetAbility();
        if (affectData != null)
        {
            affectData.Type = AffectType.Damage;
            affectData.DestructionType = DestructionType.None;
            affectData.AttackRate = 10000;
            affectData.ElementRate = 10000;
            affectData.AbnormalRate = 10000;
            affectData.DefenseRate = 10000;
            affectData.NormalAttackLevel = 1;
            affectData.GuardAttackLevel = 1;
            affectData.Defensible = 0;
            affectData.NumDot = 1;
            affectData.EffectName = string.Empty;
            affectData.EffectDummyName = string.Empty;
        }
    }

    /// <summary>
    /// If the monster entry is missing, the ability stays cleared. When a Player exists, attack,
    /// element and abnormal power are multiplied by the player's level. For example, AttackPower 50
    /// at level 4 becomes 200.
    /// </summary>
    protected override void SetAbility()
    {
        ability.Clear();
        var data = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
        if (data != null)
        {
            elementType = data.ElementType;
            abnormalType = data.AbnormalType;
            guardLevel = 0;
            //やられ判定のモンスターにスキルポイント無し
            //exptableも存在しない
            ability.Init(data.Ability);
            if (Player.Instance != null)
            {
                level = Player.Instance.Level;
                ability.AttackPower *= level;
                ability.ElementPower *= level;
                ability.AbnormalPower *= level;
            }
        }
    }

    protected override void Update()
    {
    }

    protected override void FixedUpdate()
    {
    }

    /// <summary>
    /// Targets with no HP component, or that are already dead, are ignored.
    /// </summary>
    public void OnEnterZone(MoveController target)
    {
        if (target.HP != null && target.HP.IsAlive)
        {
            var affect = CreateAffect(target);
            if (affect != null)
            {
                target.AddAffect(affect);
            }
        }
    }

    /// <summary>
    /// Returns null only when affectData is null. Each call builds a new Affect_Damage using the
    /// Enclose action type.
    /// </summary>
    protected Affect CreateAffect(MoveController target)
    {
        if (affectData != null)
        {
            Affect affect = new Affect_Damage();
            affect.Init(this, target, ActionType.Enclose, affectData);
            return affect;
        }

        return null;
    }
}
