/*
 * Acts as a kill volume: a trigger box that hands a damage affect to any MoveController entering
 * it. Reset fills in the affect data, and SetAbility gives maximum attack power. Update and
 * FixedUpdate are emptied, so the volume does nothing per frame. A player killed by it is reported
 * with cause "Fall".
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DeathController : MoveController {
  protected SecureSDataAffect affectData = new SecureSDataAffect();

  protected override void Init() 
  {
    base.Init();
    // Forced to a trigger so OnTriggerEnter fires instead of physical blocking.
    if (cachedCollider != null) {
      cachedCollider.isTrigger = true;
      cachedCollider.enabled = true;
    }
  }

  protected override void Reset() 
  {
    // Ability is set before the affect fields, which are rewritten on every Reset.
    SetAbility();

    if (affectData != null)
    {
      affectData.Type = AffectType.Damage;
      affectData.DestructionType = DestructionType.Blast;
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

  protected override void SetAbility()
  {
    ability.Clear();
    // float.MaxValue attack power is what makes any hit lethal through the normal damage path.
    ability.AttackPower = float.MaxValue;
  }

  /// <summary>
  /// Both update loops are overridden empty so base per-frame logic never runs.
  /// </summary>
  protected override void Update()
  {
  }

  protected override void FixedUpdate()
  {
  }

  public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
  {
    if (player != null) GameCore.SendPlayerDie("Fall");
  }

  void OnTriggerEnter(Collider other)
  {
    // Colliders without a MoveController are ignored.
    MoveController target = other.GetComponent<MoveController>();
    if (target != null)
    {
      Affect affect = CreateAffect(target);
      if (affect != null)
      {
        target.AddAffect(affect);
      }
    }
  }

  protected Affect CreateAffect(MoveController target)
  {
    // Returns null when no affect data exists, and then the trigger adds nothing.
    if (affectData != null)
    {
      var result = new Affect_Damage();
      result.Init(this, target, ActionType.Enclose, affectData);
      return result;
    }
    return null;
  }
}
