/*
 * Mirrors the action data types for affects: a plain serializable row, a secured copy that keeps
 * rates, levels, durations and distances as ObscuredInt and ObscuredFloat, and a component listing
 * the plain rows with their file name. The secured copy is filled field by field from a row. Init
 * loads the effect prefab from the AffectEffect resource folder once and registers it in the
 * particle pool under the caller's guid. GetEffectPrefab returns that prefab, or null until a load
 * succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class SDataAffect
{ 
	public string Name;

	public AffectType		Type;
	public DestructionType	DestructionType;
	
	public int AttackRate;
	public int ElementRate;
	public int AbnormalRate;
	public int DefenseRate;
	public int NormalAttackLevel;
	public int GuardAttackLevel;

    //추가된 이상상태 타입별 확률, 레벨
    public int PoisonRate;
    public int WeakRate;
    public int ExplosionRate;

	public int Defensible;

	public float HoldTime;
	public int NumDot;
	
	public float OptimalDistance;
	
	public string EffectName;
	public string EffectDummyName;//not use..
}

public class SecureSDataAffect
{
    public string			Name;

    public AffectType Type;
    public DestructionType	DestructionType;

    public ObscuredInt AttackRate;
    public ObscuredInt ElementRate;
    public ObscuredInt AbnormalRate;
    public ObscuredInt DefenseRate;
    public ObscuredInt NormalAttackLevel;
    public ObscuredInt GuardAttackLevel;

    //추가된 이상상태 타입별 확률, 레벨
    public ObscuredInt PoisonRate;
    public ObscuredInt WeakRate;
    public ObscuredInt ExplosionRate;

    public ObscuredInt Defensible;

    public ObscuredFloat HoldTime;
    public ObscuredInt NumDot;

    public ObscuredFloat OptimalDistance;

	public string EffectName;
	public string EffectDummyName;//not use..

	GameObject particlePrefab;

    /// <summary>
    /// Leaves every field at its type's default: strings are null, obscured numbers are zero and
    /// there is no prefab.
    /// </summary>
    public SecureSDataAffect()
    {
    }

    /// <summary>
    /// Copies every row field, EffectDummyName included, converting the numbers implicitly to
    /// obscured values; particlePrefab stays null until Init.
    /// </summary>
    public SecureSDataAffect(SDataAffect data)
    {
        Name = data.Name;
        Type = data.Type;
        DestructionType = data.DestructionType;

        AttackRate = data.AttackRate;
        ElementRate = data.ElementRate;
        AbnormalRate = data.AbnormalRate;
        DefenseRate = data.DefenseRate;
        NormalAttackLevel = data.NormalAttackLevel;
        GuardAttackLevel = data.GuardAttackLevel;

        PoisonRate = data.PoisonRate;
        WeakRate = data.WeakRate;
        ExplosionRate = data.ExplosionRate;

        Defensible = data.Defensible;

        HoldTime = data.HoldTime;
        NumDot = data.NumDot;

        OptimalDistance = data.OptimalDistance;

        EffectName = data.EffectName;
        EffectDummyName = data.EffectDummyName;
    }

    public void Init(string guid)
    {
        if (EffectName != string.Empty)
        {
            // The cached prefab is reused on later calls, so only the first Init with a loadable
            // name goes to Resources; pooling still repeats for each guid passed in.
            if (particlePrefab == null)
            {
                string effect_path = Util.AppendString("AffectEffect/" + EffectName);
                particlePrefab = ResourcesMgr.LoadResource(effect_path) as GameObject;
            }

            if (particlePrefab != null)
            {
                Pools.AddToParticlePool(guid, particlePrefab);
            }
        }
    }
    
    public GameObject GetEffectPrefab()
    {
        return particlePrefab;
    }
}

public class ComSDataAffect : MonoBehaviour 
{
    public string fileName = "SystemData_PlayerAffect.xls";
	public List<SDataAffect> dataInfoList = new List<SDataAffect>();
}
