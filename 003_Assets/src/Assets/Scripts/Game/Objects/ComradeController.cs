/*
 * Drives a comrade character, either ally or enemy, whose combat setup comes from an equipment
 * list rather than a monster table. SetCharacterInfo must run first: it stores identity, level and
 * items and picks the weapon, which SetAbility, LoadAdditionalData and SetActionDatas all read.
 * SetAbility picks the layer from isFriend, sums item and buff abilities, then sizes HP and
 * abnormal thresholds from the player table entry for the comrade's level. The layer set there
 * drives GetHostileLayers, and isFriend also flips how mission success, failure, death and player
 * kills are handled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BMNet;

[RequireComponent(typeof(HP))]
[RequireComponent(typeof(CharacterController))]
public class ComradeController : MonsterController {
  /// <summary>
  /// Assigned over ability.DefenseLevel after item and buff abilities are summed, so it replaces
  /// whatever defense level those produced.
  /// </summary>
  public int defenseLevel;
  public Material rimMaterial;

  /// <summary>
  /// First equipped item whose category is Weapon; supplies element, abnormal type, guard level
  /// and, through its Type name, the action set.
  /// </summary>
  private SecureSDataItem weapon;
  private List<WearItemData> equippedItems;
  /// <summary>
  /// Holds the caller's list reference from SetBuff, so clearing it in OnDie also empties that
  /// caller's list.
  /// </summary>
  private List<SecureSDataSkill> buffs;

  private string comrade_name = string.Empty;
  private long comrade_sn;

  public List<WearItemData> EquippedItems { get { return equippedItems; } }
  public List<SecureSDataSkill> Buffs { get { return buffs; } }

  public long Comrade_Sn { get { return comrade_sn; } }
  public string Comrade_Name { get { return comrade_name; } }

  protected override void Init()
  {
    base.Init();
    moveCapacity = 2;
  }

  public override void LoadAdditionalData()
  {
    // Element is taken from the weapon before calling base, so the base load already sees the
    // comrade's element.
    elementType = weapon.Lookup.ElementType;
    base.LoadAdditionalData();
  }

  protected override void Reset()
  {
       base.Reset();
       // Zeroed after base.Reset so the base value does not survive.
       monsterIndex = 0;
  }

  public void ResetAbility()
  {
       SetAbility();
  }

  public void SetBuff(List<SecureSDataSkill> buffs)
  {
    this.buffs = buffs;
  }

  protected override void SetAbility()
  {
    // No item list means SetCharacterInfo has not run yet; the current ability is then left as it
    // is, not cleared.
    if (equippedItems == null) return;
    ability.Clear();

    // The layer name chosen here is what GetHostileLayers switches on; enemy comrades are also
    // moved to the Nightmare tribe.
    if (isFriend) { gameObject.layer = LayerMask.NameToLayer("player"); }
    else { 
      tribe = Tribe.Nightmare;
      gameObject.layer = LayerMask.NameToLayer("nightmare"); 
    }
    elementType = weapon.Lookup.ElementType;
    abnormalType = weapon.Lookup.AbnormalType;
    guardLevel = (int)weapon.Lookup.GuardLevel;
    backAttackable = true;
    // Replaces the ability with one built from items alone; buffs are then added one by one on
    // top.
    ability = AbilityCalculator.GetAbility(equippedItems);
    if (buffs != null) {
      buffs.ForEach((buff) =>
      {
        ability.Add(buff.Ability);
      });
    }
    ability.DefenseLevel = defenseLevel;
    // Player stats are looked up by the comrade's level; with no entry, max HP and abnormal
    // thresholds keep their earlier values.
    SecureSDataPlayer player_data = SystemDataMgr.Instance.PlayerMgr.Find(level);
    if (player_data != null)
    {
      if (hp != null)
      {
        hp.maxHealth = AbilityCalculator.GetMaxHP(player_data, ability);
        hp.Reset();
        // The AutoRecovery skill value of the summed ability becomes the extra-life setting.
        hp.SetExtraLife(ability.GetSkillValue(SkillType.AutoRecovery));
      }

      if (status != null)
      {
        status.SetGroggyAffect(GetAffect(AffectType.Groggy.ToString()));

        // Each abnormal present on the status gets its threshold from the matching player resist
        // and its affect from the player affect table; missing abnormals are skipped.
        var abnormal = status.GetAbnormal(AbnormalType.Stun);
        if (abnormal != null)
        {
          abnormal.maxValue = (int)player_data.StunResist;
          abnormal.SetAffectData(GetAffect(AbnormalType.Stun.ToString()));
        }

        abnormal = status.GetAbnormal(AbnormalType.Weak);
        if (abnormal != null)
        {
          abnormal.maxValue = (int)player_data.WeakResist;
          abnormal.SetAffectData(GetAffect(AbnormalType.Weak.ToString()));
        }

        abnormal = status.GetAbnormal(AbnormalType.Poison);
        if (abnormal != null)
        {
          abnormal.maxValue = (int)player_data.PoisonResist;
          abnormal.SetAffectData(GetAffect(AbnormalType.Poison.ToString()));
        }

        abnormal = status.GetAbnormal(AbnormalType.Explosion);
        if (abnormal != null)
        {
          abnormal.maxValue = (int)player_data.ExplosionResist;
          abnormal.SetAffectData(GetAffect(AbnormalType.Explosion.ToString()));
        }

        // Runs only after every threshold is set.
        status.Reset();
      }
    }

    // HUD is re-initialised so it reflects the new maximum HP.
    if (playerHUD != null) {
      playerHUD.InitHP(this);
    }
  }

  public void SetCharacterInfo(long sn, string _name, int lv, List<WearItemData> items)
  {
    comrade_sn = sn;
    comrade_name = _name;
    level = lv;
    equippedItems = items;

    // Only the first weapon found is kept; if the list has none, weapon keeps the value from any
    // earlier call.
    foreach(WearItemData item in items) {
      SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
      if (data.Category == ItemCategory.Weapon) {
        weapon = data;
        break;
      }
    }
  }

  public override SecureSDataAffect GetAffect(string name)
  {
    return SystemDataMgr.Instance.PlayerAffectMgr.Find(name);
  }

  /// <summary>
  /// Actions come from the player action table keyed by weapon type name; for repeated names only
  /// the first entry is initialised with this GUID and kept, then affects are set from the
  /// resulting map.
  /// </summary>
  protected override void SetActionDatas()
  {
    if (weapon == null) return;
    actionDatas.Clear();

    string type_name = weapon.Type.ToString();
    var action_datas = SystemDataMgr.Instance.PlayerActionMgr.Find(type_name);
    
    if (action_datas != null)
    {
      foreach (var data in action_datas)
      {
        if (!actionDatas.ContainsKey(data.Name))
        {
          data.Init(GUID);
          actionDatas.Add(data.Name, data);
        }
      }
    }
    SetAffects();
  }

  public override void RecoverHP(float add)
  {
    base.RecoverHP(add);
    // Keeps the HUD bar in step with the healed value.
    if (playerHUD != null)
    {
      playerHUD.UpdateHP(this, null);
    }
  }

  public void SetRimMaterial(Color main_color, Color rim_color, float rim_power, float rim_intensity, float intensity) 
  {
    // Inactive children are included; using renderer.material gives each renderer its own material
    // instance, so shared materials are not changed.
    Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
    foreach (Renderer renderer in renderers) {
      renderer.material.SetColor("_Color", main_color);
      renderer.material.SetColor("_RimColor", rim_color);
      renderer.material.SetFloat("_RimPower", rim_power);
      renderer.material.SetFloat("_RimIntensity", rim_intensity);
      renderer.material.SetFloat("_Intensity", intensity);
    }
  }

  /// <summary>
  /// Left empty so the base skin-material step does nothing for comrades.
  /// </summary>
  protected override void SetSkinMaterial()
  {
  }

  public override bool TryBackAttack()
  {
    // Returns false while a back attack is running, when no target is found, or when starting it
    // fails.
    if (IsBackAttacking) return false;

    MoveController target = FindBackAttackTarget();

    if (target != null && StartBack_Attack(target))
      return true;

    return false;
  }

  public override void OnSpawned()
  {
    // Once the game is initialised, an enemy comrade without a positive serial skips Reset on
    // spawn; allies and identified enemies always reset.
    if (GameCore.IsInitialized && !isFriend && comrade_sn <= 0) return;
    Reset();
  }

  public override void OnDie(Affect_Damage affect)
  {
    base.OnDie(affect);
    if (buffs != null)
      buffs.Clear();
    if (playerHUD != null)
      playerHUD.RemoveHP(this);

    // Only enemy comrades with a serial, killed through a damage affect, are recorded as kills.
    if (affect != null && gm != null) {
      if (!isFriend && comrade_sn != 0)
        gm.Recorder.AddKillCorrupt(comrade_sn);
    }
  }

  public override void OnExplosion(float timeMS, Exploder.ExploderObject.ExplosionState state)
  {
    switch (state)
    {
      // Only the finished state is handled: each active fragment gets light probes and, when decay
      // settings exist, a dissolve (reusing one already on the fragment), then the comrade's own
      // renderers are hidden.
      case Exploder.ExploderObject.ExplosionState.ExplosionFinished:
        List<Exploder.Fragment> fragments = Exploder.FragmentPool.Instance.GetActiveFragments();
        foreach (Exploder.Fragment fragment in fragments)
        {
          fragment.meshRenderer.useLightProbes = true;
          if (decay != null)
          {
            Dissolve dissolve = fragment.gameObject.GetComponent<Dissolve>();
            if (dissolve == null)
              dissolve = fragment.gameObject.AddComponent<Dissolve>();

            dissolve.dissolveShader = decay.dissolveShader;
            dissolve.dissolvePattern = decay.dissolvePattern;
            dissolve.dissolveEmissionColor = decay.dissolveEmissionColor;
            dissolve.dissolveSpeed = decay.dissolveSpeed;
            dissolve.dissolveThickness = decay.dissolveThickness;

            dissolve.DissolveIt();
          }
        }

        Util.SetRendererRecursively(cachedTransform, false);
        break;
    }
  }

  public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
  {
    // Only enemy comrades report the player's death, with cause "Corrupt".
    if (!isFriend && player != null)
      GameCore.SendPlayerDie("Corrupt");
  }

  public override void OnPlayerSuccess()
  {
    // Mission success makes allies celebrate and enemies die; OnPlayerFail below does the reverse.
    if (isFriend)
    {
      if (characterAnimation != null)
        characterAnimation.Mission_Success();
    }
    else // 적군이면 Hp를 떨군다.
    {
      if (hp != null)
        hp.KillMySelf(false);
    }
  }

  public override void OnPlayerFail()
  {
    if (isFriend)
    {
      if (hp != null)
        hp.KillMySelf(false);
    }
    else
    {
      if (characterAnimation != null)
        characterAnimation.Mission_Success();
    }
  }

  public override int GetHostileLayers()
  {
    int layers = 0;
    // Example: on layer "player" the mask holds the bits of nightmare, fallen and giant; a layer
    // other than player or nightmare gives 0.
    switch (LayerMask.LayerToName(gameObject.layer))
    {
      case "player":
        layers = 1 << LayerMask.NameToLayer("nightmare");
		    layers |= 1 << LayerMask.NameToLayer("fallen");
        layers |= 1 << LayerMask.NameToLayer("giant");
        break;
      case "nightmare":
        layers = 1 << LayerMask.NameToLayer("player");
		    layers |= 1 << LayerMask.NameToLayer("fallen");
        layers |= 1 << LayerMask.NameToLayer("giant");
        break;
    }
    return layers;
  }

  protected override void OnDestroy()
  {
    // Despawn handling runs first, then each skinned renderer's mesh and material are destroyed
    // and their references cleared.
    OnDespawned();

    SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
    foreach (SkinnedMeshRenderer renderer in renderers) {
      Destroy(renderer.sharedMesh);
      Destroy(renderer.material);
      renderer.sharedMesh = null;
      renderer.material = null;
    }
  }
}
