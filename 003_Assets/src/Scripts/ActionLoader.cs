/*
 * Defines a plain serializable action row, a secured copy and a component that lists the plain
 * rows with their file name. The secured copy holds the numbers as anti-cheat ObscuredInt and
 * ObscuredFloat values so they are kept obscured in memory. It is built from a plain row; Init
 * then loads the action's effect prefab from the ActionEffect resource folder and registers it in
 * the particle pool under the caller's guid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class SDataAction
{ 
    public string Key;
    public string Name;

    public string ProjectileName;
    public Target Target;

    public ActionType Type;
    public int Angle;
    public float Distance;
    public float Speed;
    public float HoldTime;
    public int NumDot;
    public int Aim;
    public string NextAction;
    public string EffectName;
    public string AffectName;
}

public class SecureSDataAction
{ 
    public string Key;
    public string Name;

    public string ProjectileName;
    public Target Target;

    public ActionType Type;
    public ObscuredInt Angle;
    public ObscuredFloat Distance;
    public ObscuredFloat Speed;
    public ObscuredFloat HoldTime;
    public ObscuredInt NumDot;
    public ObscuredInt Aim; // AimType
    public string NextAction;
    public string EffectName;
    public string AffectName;

    GameObject particlePrefab = null;

    /// <summary>
    /// Copies every field of the plain row, and the implicit conversions turn the numbers into
    /// their obscured forms; the effect prefab stays unloaded until Init.
    /// </summary>
    public SecureSDataAction(SDataAction data)
    {
        Key = data.Key;
        Name = data.Name;

        ProjectileName = data.ProjectileName;
        Target = data.Target;

        Type = data.Type;
        Angle = data.Angle;
        Distance = data.Distance;
        Speed = data.Speed;
        HoldTime = data.HoldTime;
        NumDot = data.NumDot;
        Aim = data.Aim;
        NextAction = data.NextAction;
        EffectName = data.EffectName;
        AffectName = data.AffectName;
        particlePrefab = null;
    }

    public void Init(string guid)
    {
        if (EffectName != string.Empty)
        {
            // The prefab is loaded only while none is cached, so Init can run again for another
            // guid without reloading; the pool registration below still happens on each call.
            if (particlePrefab == null)
            {
                string effect_path = Util.AppendString("ActionEffect/" + EffectName);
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

public class ComSDataAction : MonoBehaviour 
{
    public string fileName = "SystemData_PlayerAction.xls";
	public List<SDataAction> dataInfoList = new List<SDataAction>();
}
