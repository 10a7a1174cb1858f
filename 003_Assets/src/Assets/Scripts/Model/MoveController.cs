/*
 * Runs the shared life cycle of a game character: it sets up components once, resets state each
 * time the object is reused, applies timed affects every frame, checks for ground, spawns action
 * objects from named action data, handles damage, death and clean-up, and runs a back-attack hold
 * between two characters. Init (from Awake) caches components and must run before Reset (from
 * Start), which clears actions, affects, targets and back-attack links and then rebuilds ability
 * and action data through virtual hooks. Death goes through OnDie into a destruction branch, then
 * to decay or explosion, and finally to OnEnd, which hands the object back to its spawner or to
 * the pool. Many members are empty virtual hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoveController : MonoBehaviour
{
    /// <summary>
    /// Identifier used as the pool key for this character's particle prefabs and passed to affects
    /// in SetAffects. It is kept if already set, because GenerateGUID only fills an empty value.
    /// </summary>
    [HideInInspector]
    public string GUID = string.Empty;

    /// <summary>
    /// Registered with the game manager in LoadAdditionalData when assigned.
    /// </summary>
    public MecanimEventData mecanimEventData;
    public GameObject audioPrefab;
    public float guardAngle = 90f;
    /// <summary>
    /// Cosine of backAttackAngle, computed in Init. With the default 30 degrees it is about 0.866,
    /// the threshold both dot products in FindBackAttackTarget must exceed.
    /// </summary>
    private float backAttackCos;
    public float moveSpeed = 3.5f;
    public float backAttackAngle = 30f;
    public bool ragDollOnDie = true;
    public bool explodeOnDie = true;
    public Transform cutEffectPrefab;
    public Transform blowEffectPrefab;
    public Transform blastEffectPrefab;
    /// <summary>
    /// Action data keyed by action name, cleared on Reset by SetActionDatas and looked up by
    /// GetAction. Subclasses that override SetActionDatas fill it.
    /// </summary>
    protected Dictionary<string, SecureSDataAction> actionDatas = new Dictionary<string, SecureSDataAction> ();
    /// <summary>
    /// Running actions keyed by action name. A key that is present blocks StartBodyAction and
    /// AddAniAction from adding a second action with the same name.
    /// </summary>
    protected Dictionary<string, ActionBase> aniActions = new Dictionary<string, ActionBase> ();
    protected GameMgr gm;
    protected PlayerHUD playerHUD;
    protected Transform cachedTransform;
    protected Collider cachedCollider;
    protected CharacterAnimation characterAnimation;
    /// <summary>
    /// Active affects. Update applies each one every frame and removes the ones that report they
    /// have ended.
    /// </summary>
    protected int guardLevel;
    protected HP hp;
    protected Stamina stamina;
    protected Status status;
    protected Spawner spawner;
    protected Decay decay;
    protected List<Affect> holdingAffects = new List<Affect> ();
    protected SecureAbility ability = new SecureAbility ();
    protected ElementType elementType = ElementType.None;
    protected AbnormalType abnormalType = AbnormalType.None;
    protected int level = -1;
    protected Vector3 speed = Vector3.zero;
    protected CharacterController characterController;
    protected MoveController targetController;
    protected bool targetable = true;
    protected bool backAttackable = false;
    /// <summary>
    /// Back-attack links. backAttackBy is set on the character being held, and backAttackTo on the
    /// character doing the holding. ResetBack_Attack clears both.
    /// </summary>
    protected MoveController backAttackBy = null;
    protected MoveController backAttackTo = null;
    protected BreakablePart partAttackTo = null;
    /// <summary>
    /// float.MaxValue means not falling. CheckGround stores the Y position at the first
    /// ground-check miss and restores the sentinel when ground is found again.
    /// </summary>
    protected float startFallingHeight = float.MaxValue;
    /// <summary>
    /// Accumulates fixed time steps so the ground sphere cast runs only about every 0.5 seconds.
    /// </summary>
    private float checkGroundTime = 0f;
    protected Transform decalShadow;

    // Property
    public Transform CachedTransform { get { return cachedTransform;} }
    public CharacterAnimation CharacterAnimation { get { return characterAnimation; } }
    public SecureAbility Ability { get { return ability; } }
    public ElementType ElementType { get { return elementType; } }
    public AbnormalType AbnormalType { get { return abnormalType; } }
    public int Level { get { return level; } }
    public HP HP { get { return hp; } }
    public Stamina Stamina { get { return stamina; } }
    public Status Status { get { return status; } }
    public Spawner Spawner { set { spawner = value; } }
    public MoveController TargetController { get { return targetController; } }
    public bool IsBackAttackable { get { return backAttackable; } }
    public MoveController BackAttackBy { get { return backAttackBy; } }
    public MoveController BackAttackTo { get { return backAttackTo; } }
    /// <summary>
    /// True while this character is either holding a back-attack target or being held by one.
    /// </summary>
    public bool IsBackAttacking {
        get {
            if(backAttackBy != null || backAttackTo != null)
                return true;
            else
                return false;
        }
    }

    public void GenerateGUID()
    {
        // Generates a new GUID only when none is set, so a value already present is not replaced.
        if(GUID == string.Empty)
        {
            GUID = System.Guid.NewGuid().ToString();
        }
    }

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Start()
    {
        Reset();
    }
    
    /// <summary>
    /// Registers shared resources for this character type. The mecanim event data goes to the game
    /// manager, the audio prefab is placed once under a "Sounds" root, and the death effect prefabs
    /// go into the particle pool under this GUID. Animation and HP then set their particle prefabs,
    /// after the pooling.
    /// </summary>
    public virtual void LoadAdditionalData()
    {
        if(mecanimEventData != null)
        {
            GameMgr gm = Util.GetGameManager();
            if(gm != null)
            {
                gm.AddMecanimEventData(mecanimEventData);
            }
        }

        if(audioPrefab != null)
        {
            // The "Sounds" root is found by name or created. The audio prefab is instantiated only
            // if no child with the prefab's name exists, so several characters sharing one prefab
            // create a single instance.
            GameObject audio_parent = GameObject.Find("Sounds");
            if(audio_parent == null)
                audio_parent = new GameObject("Sounds");
            if(audio_parent != null)
            {
                string audio_name = audioPrefab.name;
                if(audio_parent.transform.FindChild(audio_name) == null)
                {
                    GameObject audio = Instantiate(audioPrefab) as GameObject;
                    if(audio != null)
                    {
                        audio.name = audio_name;
                        audio.transform.parent = audio_parent.transform;

                        AudioController ac = audio.GetComponent<AudioController>();
                        if(ac != null)
                        {
                            // Marks the audio instance to unload its clips when it is destroyed.
                            ac.UnloadAudioClipsOnDestroy = true;
                        }
                    }
                }
            }
        }

        if(cutEffectPrefab != null)
        {
            Pools.AddToParticlePool(GUID, cutEffectPrefab.gameObject);
        }
        if(blowEffectPrefab != null)
        {
            Pools.AddToParticlePool(GUID, blowEffectPrefab.gameObject);
        }
        if(blastEffectPrefab != null)
        {
            Pools.AddToParticlePool(GUID, blastEffectPrefab.gameObject);
        }

        if(characterAnimation != null)
        {
            characterAnimation.SetParticlePrefabs();
        }	

        if(hp != null)
        {
            hp.SetParticlePrefabs();
        }
    }

    /// <summary>
    /// One-time setup from Awake: caches the transform, collider and components, binds the
    /// character animation to this controller, and tunes the CharacterController. Reset relies on
    /// the cached references set here.
    /// </summary>
    protected virtual void Init()
    {
        GenerateGUID();

        cachedTransform = base.transform;
        cachedCollider = base.collider;

        hp = GetComponent<HP>();
        status = GetComponent<Status>();

        characterAnimation = GetComponentInChildren<CharacterAnimation>();
        if(characterAnimation != null)
        {
            characterAnimation.Init(this);
        }

        decay = GetComponent<Decay>();

        // The "Shadow" child is a decal raised 0.15 units so it sits just above the ground. Update
        // keeps it facing straight down.
        decalShadow = Util.FindRecursively(transform, "Shadow");
        if(decalShadow != null)
        {
            decalShadow.localPosition = new Vector3(0f, 0.15f, 0f);
        }

        characterController = GetComponent<CharacterController>();

        if(characterController != null)
        {
            // Allows slopes up to 55 degrees and lifts the capsule centre 0.1 units. Zero static
            // and dynamic friction with the Minimum combine mode keeps the capsule from sticking
            // to surfaces it slides along.
            characterController.slopeLimit = 55f;
            Vector3 center = characterController.center;
            center.y += 0.1f;
            characterController.center = center;
            characterController.material.staticFriction = 0f;
            characterController.material.staticFriction2 = 0f;
            characterController.material.dynamicFriction = 0f;
            characterController.material.dynamicFriction2 = 0f;
            characterController.material.frictionCombine = PhysicMaterialCombine.Minimum;
        }
        gm = Util.GetGameManager();
        // Computed here, not per frame, so a change to backAttackAngle after Init has no effect
        // until Init runs again.
        backAttackCos = Mathf.Cos(backAttackAngle * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Per-spawn reset, also used when a pooled object is reused. It re-enables the hierarchy and
    /// renderers that death may have hidden, rebuilds ability and action data through virtual
    /// hooks, and clears targets, back-attack links, falling state and running actions and affects.
    /// </summary>
    protected virtual void Reset()
    {
        playerHUD = PlayerHUD.Instance;

        Util.SetActiveRecursively(cachedTransform, true);
        Util.SetRendererRecursively(cachedTransform, true);

        // Running actions and affects are cleared before the ability and action data are rebuilt,
        // so nothing left from a previous life survives.
        ClearAniActions();
        ClearAffects();
        SetAbility();
        SetActionDatas();

        if(characterAnimation != null)
        {
            characterAnimation.Reset();
        }

        SetSkinMaterial();

        if(hp != null)
        {
            hp.SetBlinkMaterial();
        }
        if(decay != null)
        {
            decay.Init(cachedTransform);
        }

        if(decalShadow != null)
        {
            // The decal shadow is shown only when real-time shadows are off or not supported, so
            // the two never both draw.
            if(GameCore.useShadow && SystemInfo.supportsShadows)
            {
                decalShadow.gameObject.SetActive(false);
            }
            else
            {
                decalShadow.gameObject.SetActive(true);
            }
        }

        if(characterController != null)
        {
            characterController.enabled = true;
        }

        ClearTargetController();
        ResetBack_Attack();
        partAttackTo = null;
        checkGroundTime = 0f;
        startFallingHeight = float.MaxValue;

        // Removes "BakeSkin" children, so a baked skin added in an earlier life is not still
        // present after reuse.
        foreach(Transform child in cachedTransform)
        {
            if(child.name == "BakeSkin")
                GameObject.Destroy(child.gameObject);
        }

        // Restores targetable and cancels any pending delayed call to Targetable.
        Targetable();
    }

    protected virtual void SetSkinMaterial() {}
    protected virtual void OnDestroy() {}

    protected virtual void SetAbility()
    {
        ability.Clear();
    }

    protected virtual void SetActionDatas()
    {
        actionDatas.Clear();
    }

    /// <summary>
    /// For every action whose data names an affect, fetches that affect's data through the virtual
    /// GetAffect and initialises it with this GUID. The base GetAffect returns null, so nothing
    /// happens unless a subclass overrides it.
    /// </summary>
    protected void SetAffects()
    {
        foreach(SecureSDataAction data in actionDatas.Values)
        {
            if(data.AffectName != string.Empty)
            {
                SecureSDataAffect affect = GetAffect(data.AffectName);
                if(affect != null)
                {
                    affect.Init(GUID);
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown name. PlayAction and StartBodyAction then do nothing.
    /// </summary>
    public SecureSDataAction GetAction(string name)
    {
        if(actionDatas.ContainsKey(name) == true)
        {
            return actionDatas[name];
        }
        return null;
    }

    public virtual bool SearchTargetController()
    {
        return false;
    }

    /// <summary>
    /// A character counts as a target only while its targetable flag is set and its HP reports it
    /// alive. Accessing hp here needs an HP component.
    /// </summary>
    public virtual bool IsTargetable()
    {
        if(targetable == false)
        {
            return false;
        }

        if(hp.IsAlive == false)
        {
            return false;
        }

        return true;
    }

    public virtual void SetTargetController(MoveController target)
    {
        targetController = target;
    }

    public virtual void ClearTargetController()
    {
        targetController = null;
    }

    public virtual bool IsAiming()
    {
        return false;
    }

    /// <summary>
    /// Only living characters tick their affects. The list is copied first because RemoveAffect
    /// changes holdingAffects during the loop.
    /// </summary>
    protected virtual void Update()
    {
        if(hp.IsAlive == false)
        {
            return;
        }

        List<Affect> applyAffects = new List<Affect>(holdingAffects);

        foreach(Affect affect in applyAffects)
        {
            bool end = affect.Apply();
            if(end == true)
            {
                RemoveAffect(affect);
            }
        }

        if((decalShadow != null))
        {
            // Resets the decal to world rotation (90, 0, 0) every frame, so it stays flat under
            // the character whatever way the body turns.
            decalShadow.rotation = Quaternion.Euler(90f, 0f, 0f);
        }
    }

    protected virtual void FixedUpdate()
    {
        if((hp != null) && (hp.IsAlive == true) && (characterController != null))
        {
            CheckGround();
        }
    }

    /// <summary>
    /// About every 0.5 seconds, casts a sphere of the controller's radius from 5 units above the
    /// centre, 10 units downward, against the "ground" layer, so ground up to about 5 units below
    /// the centre counts as a hit.
    /// </summary>
    protected virtual void CheckGround()
    {
        checkGroundTime += Time.fixedDeltaTime;

        if(checkGroundTime > 0.5f)
        {
            int groundMask = 1 << LayerMask.NameToLayer("ground");

            RaycastHit hit;
            Vector3 center = GetCenter();
            center.y += 5;
            if(Physics.SphereCast(center, characterController.radius, -Vector2.up, out hit, 10f, (int)groundMask))
            {
                // Ground found: clear the falling marker and leave the falling animation for idle.
                startFallingHeight = float.MaxValue;

                if((characterAnimation != null) && characterAnimation.IsFalling())
                {
                    characterAnimation.Idle();
                }
            }
            else
            {
                // No ground: keep the height of the first miss, so a long fall still measures from
                // where it began.
                if(startFallingHeight == float.MaxValue)
                {
                    startFallingHeight = cachedTransform.position.y;
                }
            }
            checkGroundTime = 0f;
        }
    }

    public virtual void SetCommand(Vector3 move_input, Command cmd)
    {
    }

    public void PlayAction(string action_name)
    {
        if(hp.IsAlive == false)
        {
            return;
        }

        SecureSDataAction data = GetAction(action_name);

        if(data != null)
        {
            CreateAction(data);
        }
    }

    /// <summary>
    /// Starts a body action unless one with the same name is still in aniActions. EndBodyAction is
    /// the matching call that destroys it by name.
    /// </summary>
    public void StartBodyAction(string action_name)
    {
        if(hp.IsAlive == false)
        {
            return;
        }

        if(aniActions.ContainsKey(action_name) == true) // multi trial
        {
            return;
        }

        SecureSDataAction data = GetAction(action_name);

        if(data != null)
        {
            CreateAction(data);
        }
    }

    public void EndBodyAction(string action_name)
    {
        if(aniActions.Count <= 0) 
        {
            return;
        }

        if(aniActions.ContainsKey(action_name) == false)
        {
            return;
        }

        ActionBase action = aniActions[action_name];

        if(action != null)
        {
            action.Destroy();
        }
    }

    /// <summary>
    /// Clones the dummy transform named by the action's projectile name at the dummy's pose,
    /// activates it, and adds an action component that matches the action type. The component is
    /// then initialised with this controller, the chosen target and the data. It returns null when
    /// dead, when the data or dummy is missing, or for an unhandled type.
    /// </summary>
    public virtual ActionBase CreateAction(SecureSDataAction action_data)
    {
        if(hp.IsAlive == false)
        {
            return null;
        }

        if(action_data == null)
        {
            return null;
        }

        Transform dummy = characterAnimation.GetDummyObject(action_data.ProjectileName);

         if(dummy != null)
        {
            Transform act = Instantiate(dummy, dummy.position, dummy.rotation) as Transform;
            if(act != null)
            {		
               	act.gameObject.SetActive(true);

                // The target defaults to the current target controller. The Break and Back cases
                // replace it with the owner of the attacked part or the back-attack victim.
                MoveController target = targetController;

                ActionBase actionComp = null;

	            switch(action_data.Type)
	            {
	                case ActionType.Body:
                        // Body, Break, Back, Gesture and Enclose clones keep the dummy's parent so
                        // they move with the body. Shot, Throw, Homming and Floor clones are
                        // detached to world space so they travel on their own.
                        act.parent = dummy.parent;
                        act.localScale = dummy.localScale;
	                    actionComp = act.gameObject.AddComponent<BodyAction>();
	                    break;
	
	                case ActionType.Break:
                        act.parent = dummy.parent;
                        act.localScale = dummy.localScale;
                        target = (partAttackTo != null ? partAttackTo.GetOwner() : null);
	                    actionComp = act.gameObject.AddComponent<BreakAction>();
	                    break;
	 
	                case ActionType.Back:
                        // A Back action gets a component only while this character holds a victim.
                        // Otherwise actionComp stays null and null is returned.
                        if(backAttackTo != null)
                        {
                            act.parent = dummy.parent;
                            act.localScale = dummy.localScale;
                            target = backAttackTo;
                            actionComp = act.gameObject.AddComponent<BackAction>();
                        }
	                    break;
						
	                case ActionType.Shot:
                        act.parent = null;
                        act.localScale = dummy.localScale;
	                    actionComp = act.gameObject.AddComponent<ShotAction>();
	                    break;

	                case ActionType.Throw:
                        act.parent = null;
                        act.localScale = dummy.localScale;
	                    actionComp = act.gameObject.AddComponent<ThrowAction>();
	                    break;

	                case ActionType.Homming:
                        act.parent = null;
                        act.localScale = dummy.localScale;
	                    actionComp = act.gameObject.AddComponent<HommingAction>();
	                    break;

	                case ActionType.Floor:
                        act.parent = null;
                        act.localScale = dummy.localScale;
	                    actionComp = act.gameObject.AddComponent<FloorAction>();
	                    break;

	                case ActionType.Gesture:
                        act.parent = dummy.parent;
                        act.localScale = dummy.localScale;
	                    actionComp = act.gameObject.AddComponent<GestureAction>();
	                    break;
						
	                case ActionType.Enclose:
                        act.parent = dummy.parent;
                        act.localScale = dummy.localScale;
                        // An Enclose aimed at the caster itself starts at 0.1 scale rather than
                        // the dummy's scale.
                        if(action_data.Target == Target.ToMe)
                        {
                            act.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                        }
                        actionComp = act.gameObject.AddComponent<EncloseAction>();
                        break;
					
	                default:
                        return null;					
				}

                if(actionComp != null)
                {
                    actionComp.Init(this, target, action_data);
                }
                return actionComp;
            }
        }
        return null;
    }

    /// <summary>
    /// Ignores a name that is already present, so the first action registered under a name stays
    /// until it is removed.
    /// </summary>
    public void AddAniAction(string action_name, ActionBase action)
    {
        if(aniActions.ContainsKey(action_name) == true) // multi trial
        {
            return;
        }

        aniActions.Add(action_name, action);
    }

    public void RemoveAniAction(string action_name)
    {
        if(aniActions.ContainsKey(action_name) == false) 
        {
            return;
        }

        aniActions.Remove(action_name);
    }

    public void ClearAniActions()
    {
        // Iterates over a copy of the values, so the dictionary can change during Destroy without
        // breaking the loop. The dictionary is then emptied.
        List<ActionBase> remove_actions = new List<ActionBase>(aniActions.Values);

        foreach(ActionBase action_base in remove_actions)
        {
            action_base.Destroy();
        }

        aniActions.Clear();
    }

    /// <summary>
    /// Applies the affect once at once. If that first application reports it has ended, the affect
    /// is stopped and not kept. Otherwise Update goes on applying it each frame. Affects sent to a
    /// dead character are ignored.
    /// </summary>
    public void AddAffect(Affect affect)
    {
        if(hp.IsAlive == false)
        {
            return;
        }

        bool end = affect.Apply();
        if(end == true)
        {
            affect.Stop();
            return;
        }
        holdingAffects.Add(affect);
    }

    /// <summary>
    /// Stops and removes the affect only if it is held, so a second removal does nothing.
    /// </summary>
    protected void RemoveAffect(Affect affect)
    {
        if(holdingAffects.Contains(affect) == true)
        {
            affect.Stop();
            holdingAffects.Remove(affect);
        }
    }

    protected void ClearAffects()
    {
        foreach(Affect affect in holdingAffects)
        {
            affect.Stop();
        }
        holdingAffects.Clear();
    }

    public virtual SecureSDataAffect GetAffect(string name)
    {
        return null;
    }

    public Transform CreateParticle(Transform prefab, string dummy_name = "", bool attach = false)
    {
        if((characterAnimation != null))
        {
            return characterAnimation.CreateParticle(prefab, dummy_name, attach);
        }
        return null;
    }
    
    public virtual int TryGuard(MoveController attacker)
    {
        return 0;
    }

    public virtual void OnHit(Affect_Damage affect)
    {
    }	
    
    public virtual void OnKillPlayer(PlayerController player, Affect_Damage affect)
    {
    }

    /// <summary>
    /// Reacts to what the CharacterController runs into, chosen by the name of the hit object's
    /// layer.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        switch(LayerMask.LayerToName(hit.gameObject.layer))
        {
            case "breakable":
            {
                Rigidbody body = hit.collider.attachedRigidbody;

                if((body == null) || body.isKinematic)
                {
                    break;
                }

                // Contacts where the move goes mostly downward (y below -0.3), such as standing on
                // the object, do not push it.
                if(hit.moveDirection.y < -0.3f)
                {
                    break;
                }

                // Pushes the non-kinematic body horizontally at twice the move direction. For
                // example, a move direction of (1, 0, 0) gives a velocity of (2, 0, 0).
                Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
                body.velocity = pushDir * 2f;
                break;
            }

            case "wall":
            {
                // Hitting a wall while in a hit reaction stops movement.
                if((characterAnimation != null) && characterAnimation.IsHitState())
                {
                    Move(Vector3.zero);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Passes damage to HP first, together with the manager's suspend state, then plays a hit
    /// reaction if the character survived. DoT damage and groggy characters get no hit animation.
    /// Status always gets the damage last.
    /// </summary>
    public virtual void OnDamage(Affect_Damage affect)
    {
        if(hp != null)
        {
            hp.OnDamage(affect, gm.IsSuspend);
        }

        if(hp.IsAlive == false)
        {
            return;
        }

        if((affect != null) && (affect.IsDot == false))
        {
            if(status != null)
            {
                if(status.IsGroggy == false)
                {
                    // Passes the hit direction, strength, guard level, whether the damage is an
                    // explosion, and whether this character is currently held in a back attack.
                    characterAnimation.Hit(affect.GetHitDirection(),
                        affect.GetStrength(), 
                        affect.GetGuardLevel(),
                        (affect.GetAffectType() == AffectType.Explosion),
						this.backAttackBy != null);
                }
            }
        }

        if(status != null)
        {
            status.OnDamage(affect);
        }
    }

    /// <summary>
    /// Death sequence. It moves the object to the "dead" layer, breaks any back-attack hold, clears
    /// actions, affects and the shadow, plays the die animation, and then picks a destruction path
    /// from the damage's destruction type. Without a damage affect, game manager or exploder, it
    /// always decays.
    /// </summary>
    public virtual void OnDie(Affect_Damage affect)
    {
        this.gameObject.layer = LayerMask.NameToLayer("dead");

        if(status != null)
        {
            status.OnDie();
        }

        // A character holding a victim releases it through EndBack_Attack, which also lets the
        // victim react. Otherwise only its own links are cleared.
        if(backAttackTo != null)
        {
            EndBack_Attack();
        }
        else
        {
            ResetBack_Attack();
        }
        partAttackTo = null;
        checkGroundTime = 0f;
        startFallingHeight = float.MaxValue;

		ClearAniActions();
        ClearAffects();

        if(decalShadow != null)
        {
            decalShadow.gameObject.SetActive(false);
        }
		
        if((characterAnimation != null))
        {
            characterAnimation.Die();
        }

        if((affect != null) && (gm != null) && (gm.Explosive != null))
        {
            switch (affect.GetDestructionType())
            {
                case DestructionType.None:
                    StartDecay();
                    break;

                case DestructionType.Cut:
                    // Cut and Blast break the body into fragments only when explodeOnDie and gore
                    // are both enabled. Otherwise they fall back to decay. OnEnd is scheduled for
                    // the exploder's deactivate timeout, so decay is skipped on this path.
                    if (explodeOnDie && GameCore.useGore)
                    {
                        this.gameObject.tag = "Exploder";

                        Vector3 position = cachedTransform.position;
                        // OnExplosion is the callback that hands the resulting fragments their
                        // finishing treatment.
                        gm.Explosive.Explode(DestructionType.Cut, position, -Vector3.up, OnExplosion);

                        if (cutEffectPrefab != null)
                        {
                            Transform effect = CreateParticle(cutEffectPrefab, "Center");
                            if(effect != null)
                            {
                                effect.forward = affect.GetHitDirection();
                            }
                        }
                        Invoke("OnEnd", gm.Explosive.DeactivateTimeout);
                    }
                    else
                    {
                        StartDecay();
                    }
                    break;

                case DestructionType.Blow:
                    // Blow turns the biped into a ragdoll on the "debris" layer and pushes every
                    // part away from the hit and upward, then starts decay 2 seconds later.
                    // Without a Biped or with ragDollOnDie off, it decays at once.
                    Biped biped = this.GetComponent<Biped>();

                    if ((biped != null) && ragDollOnDie)
                    {
                        biped.EnableRagdoll();

                        Util.SetLayerRecursively(biped.ragdoll.transform, LayerMask.NameToLayer("debris"));

                        // For example, a hit direction of (0, 0, 1) gives the direction (0, 1,
                        // -1), which is then scaled by the manager's blow force.
                        Vector3 bodyForce = -affect.GetHitDirection() + Vector3.up;
                        foreach (BodyPart body in biped.allParts)
                        {
                            body.ragdoll.rigidbody.AddForce(bodyForce * gm.Explosive.blowForce);
                        }

                        if (blowEffectPrefab != null)
                        {
                            CreateParticle(blowEffectPrefab, "Center");
                        }
                        Invoke("StartDecay", 2f);
                    }
                    else
                    {
                        StartDecay();
                    }
                    break;

                case DestructionType.Blast:
                    if (explodeOnDie && GameCore.useGore)
                    {
                        this.gameObject.tag = "Exploder";

                        Vector3 position = cachedTransform.position;
                        // The blast direction points away from the hit and upward, unlike Cut,
                        // which always uses straight down.
                        Vector3 force = -affect.GetHitDirection() + Vector3.up;
                        gm.Explosive.Explode(DestructionType.Blast, position, force, OnExplosion);

                        if (blastEffectPrefab != null)
                        {
                            Transform effect = CreateParticle(blastEffectPrefab, "Center");
                            if(effect != null)
                            {
                                effect.forward = affect.GetHitDirection();
                            }
                        }
                        Invoke("OnEnd", gm.Explosive.DeactivateTimeout);
                    }
                    else
                    {
                        StartDecay();
                    }
                    break;
            }
        }
        else
        {
            StartDecay();
        }
    }

    /// <summary>
    /// When the explosion finishes, each active fragment from the shared pool gets light probes, is
    /// turned -90 degrees about X, and, if this character has a Decay, dissolves using that decay's
    /// shader settings. The character's own renderers are then hidden, since the fragments stand in
    /// for it.
    /// </summary>
    public virtual void OnExplosion(float timeMS, Exploder.ExploderObject.ExplosionState state)
    {
        if(state == Exploder.ExploderObject.ExplosionState.ExplosionFinished)
        {
            List<Exploder.Fragment> fragments = Exploder.FragmentPool.Instance.GetActiveFragments();

            foreach (Exploder.Fragment fragment in fragments)
            {
                fragment.meshRenderer.useLightProbes = true;
                fragment.transform.Rotate(new Vector3(1f, 0f, 0f), -90f);
                if(decay != null)
                {
                    Dissolve dissolve = fragment.gameObject.GetComponent<Dissolve>();
                    if(dissolve == null)
                    {
                        dissolve = fragment.gameObject.AddComponent<Dissolve>();
                    }
                    dissolve.dissolveShader = decay.dissolveShader;
                    dissolve.dissolvePattern = decay.dissolvePattern;
                    dissolve.dissolveEmissionColor = decay.dissolveEmissionColor;
                    dissolve.dissolveSpeed = decay.dissolveSpeed;
                    dissolve.dissolveThickness = decay.dissolveThickness;
                    dissolve.DissolveIt();
                }
            }

            Util.SetRendererRecursively(cachedTransform, false);
        }
    }

    /// <summary>
    /// With a Decay component, decay plays and the component is left to finish. Without one, the
    /// end sequence runs at once through EndDecay.
    /// </summary>
    protected void StartDecay()
    {
        if(decay != null)
        {
        	decay.Play();
        }
        else
        {
            EndDecay();
        }
    }

    protected void EndDecay()
    {
        if(decay != null)
        {
            decay.End();
        }
		OnEnd();
    }

    /// <summary>
    /// Final step of death. It takes apart a ragdoll and returns the pelvis to its snapshot pose
    /// for reuse, then hands the object to its spawner if one was set, or despawns it into the
    /// pool.
    /// </summary>
    protected virtual void OnEnd()
    {
        Biped biped = this.GetComponent<Biped>();
        if((biped != null) && biped.isRagdoll)
        {
            biped.pelvis.DisableRagdoll(RemoveRagdollMode.RemoveCollidersAndRigidbodies);
            biped.pelvis.ResetToPositionSnapshot();
            biped.pelvis.ResetToRotationSnapshot();
        }

        if(spawner != null)
        {
            spawner.OnSpawnedEnd();
        }
        else
        {
            Pools.Despawn(this.gameObject);
        }
    }

    /// <summary>
    /// Also run as a delayed call. Cancelling any pending invoke stops a later call from running
    /// again after targetable has already been restored.
    /// </summary>
    protected void Targetable()
    {
        targetable = true;

        if(this.IsInvoking("Targetable") == true)
        {
            CancelInvoke("Targetable");
        }
    }

    public virtual void MakeGroggy(float hold_time)
    {
    }

    public virtual void ReleaseGroggy()
    {
    }

	public virtual void MakeStun(float hold_time)
    {
    }

    public virtual void ReleaseStun()
    {
    }

    public virtual void StartSkillCoolTime(Command cmd)
    {
    }

    public virtual void Move(Vector3 move)
    {
        speed = move;
    }

    /// <summary>
    /// Lowers the stamina change by the DecSpendST skill value, read in hundredths of a percent.
    /// For example, a change of 10 with a skill value of 2000 becomes 10 - 10 × 0.2 = 8. Returns
    /// false without a Stamina component.
    /// </summary>
    public bool ResumeStamina(float resume)
    {
        if(stamina != null)
        {
            float resume_value = resume;
            resume_value -= resume_value * (ability.GetSkillValue(SkillType.DecSpendST) * 0.0001f);
            return stamina.Resume(resume_value);
        }
        return false;
    }

    public virtual void RecoverHP(float add)
    {
        if(hp != null)
        {
            hp.AddHP(add);
        }

        // Healing while poisoned stops every held poison affect.
        if(status != null && status.IsAbnormalActivate(AbnormalType.Poison) == true)
        {
            foreach(Affect affect in holdingAffects)
            {
                if(affect is Affect_Poison)
                {
                    affect.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Extends the invincibility time by the UpgradeEvade skill value divided by 100. For example,
    /// a delay of 1 with a skill value of 50 gives 1.5. Only living characters become invincible.
    /// </summary>
    public void Invincible(float delay)
    {
        if((hp != null) && (hp.IsAlive == true))
        {
            float new_delay = delay;
            new_delay += ability.GetSkillValue(SkillType.UpgradeEvade) / 100f;
            hp.Invincible(new_delay);
        }
    }

    public float GetAttackPower()
    {
        return AbilityCalculator.GetAttackPower(ability);
    }

    public float GetBerserkerPower()
    {
        // The berserker bonus applies only at or below 30 percent of normal HP. Above that it
        // returns 0.
        if(hp != null && hp.NormalizedHP <= 0.3f)
        {
            return AbilityCalculator.GetBerserker(ability);
        }
        return 0f;
    }

    public float GetDefensePower()
    {
        return AbilityCalculator.GetDefensePower(ability);
    }

    public int GetCriticalRate()
    {
        return AbilityCalculator.GetCriticalRate(ability);
    }

    public float GetElementPower()
    {
        return AbilityCalculator.GetElementPower(elementType, ability); 
    }

    public float GetElementResist(ElementType attack_element)
    {
        return AbilityCalculator.GetResist(attack_element, ability);
    }

    public float GetAbnormalPower()
    {
        return AbilityCalculator.GetAbnormalPower(abnormalType, ability);
    }

    public float GetAbnormalImmune(AbnormalType attack_abnormal)
    {
        return AbilityCalculator.GetAbnormalImmune(attack_abnormal, ability);
    }
	
	/// <summary>
	/// An encounter blocks being back-attacked for 5 seconds, if back attacks were allowed at that
	/// moment.
	/// </summary>
	public virtual void Encounter()
    {
		if(backAttackable == true)
        {
	        backAttackable = false;
	        Invoke("EnableBack_Attack", 5f);
	    }
    }

    public virtual void Wait()
    {
    }

    public virtual void Patrol(GameObject[] patrol_points)
    {
    }

    /// <summary>
    /// Called on the victim when an attacker grabs it. It stops movement, stops stun affects, and
    /// records the attacker. It refuses when dead or when the attacker is null.
    /// </summary>
    protected virtual bool OnBack_Hold(MoveController attacker)
    {
        if(hp.IsAlive == false)
        {
            return false;
        }

        Move(Vector3.zero);

        foreach(Affect affect in holdingAffects)
        {
            if(affect is Affect_Stun)
            {
                affect.Stop();
            }
        }

        backAttackBy = attacker;
        if(backAttackBy == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Called on the victim when the hold ends. A living victim plays the release animation.
    /// Back-attack is then blocked for 10 seconds.
    /// </summary>
    protected virtual void OnBack_Release()
    {
        Exception back_release_exception = new Exception("OnBack_Release() called but this npc is not backAttackable state");
        if(hp.IsAlive)
        {
	        if (characterAnimation != null)
	        {
	            characterAnimation.Back_Release();
	        }
        }
        // ResetBack_Attack cancels any pending EnableBack_Attack, so it must run before the new
        // 10-second invoke is scheduled, or that invoke would be cancelled straight away.
        ResetBack_Attack();
        backAttackable = false;
        Invoke("EnableBack_Attack", 10f);
    }

    private void EnableBack_Attack()
    {
        backAttackable = true;
    }

    /// <summary>
    /// Succeeds only if the target accepts the hold. The attacker then stops and snaps to the
    /// ground point 0.7 units behind the target, facing the same way as the target.
    /// </summary>
    protected virtual bool StartBack_Attack(MoveController target)
    {
        if(target.OnBack_Hold(this) == true)
        {
            backAttackTo = target;
            Move(Vector3.zero);
            if(backAttackTo == null)
            {
                return false;
            }

            cachedTransform.position = Util.GetGroundContact(backAttackTo.transform.position - backAttackTo.transform.forward * 0.7f);
            cachedTransform.forward = backAttackTo.transform.forward;
            
            return true;
        }
        return false;
    }

    public virtual void EndBack_Attack()
    {
        if(backAttackTo == null)
        {
            return;
        }

        backAttackTo.OnBack_Release();
        ResetBack_Attack();
    }

    /// <summary>
    /// Cancels a pending re-enable, clears both links and stops movement. It leaves backAttackable
    /// as it is.
    /// </summary>
    protected void ResetBack_Attack()
    {
        if(this.IsInvoking("EnableBack_Attack"))
        {
            CancelInvoke("EnableBack_Attack");
        }

        backAttackBy = null;
        backAttackTo = null;
        Move(Vector3.zero);
    }

    public virtual bool TryBackAttack()
    {
        return false;
    }

    /// <summary>
    /// Searches hostile colliders within 2 units. A candidate must pass CheckIfBackAttack, lie
    /// within backAttackAngle of this character's forward, and face within that angle of the same
    /// direction. Among those it keeps the one with the smallest facing dot product. It returns
    /// null when the hostile layer mask is 0, as in the base class.
    /// </summary>
    public MoveController FindBackAttackTarget()
    {
        int layerMask = GetHostileLayers();

        if(layerMask > 0)
        {
            float min = float.MaxValue;
            MoveController back_Target = null;

            Collider[] nearBy = Physics.OverlapSphere(cachedTransform.position, 2f, layerMask);
            foreach(Collider each in nearBy)
            {
                MoveController controller = each.transform.GetComponent<MoveController>();
                if(controller != null && CheckIfBackAttack(controller) == true)
                {
                    // With the default 30 degrees, the target must be within about 30 degrees
                    // ahead (dot > 0.866) and turned within about 30 degrees of this character's
                    // facing, that is, showing its back.
                    float inFront = Vector3.Dot(cachedTransform.forward, (each.transform.position - cachedTransform.position).normalized);
                    if(inFront > backAttackCos)
                    {
                        float inBack = Vector3.Dot(cachedTransform.forward, each.transform.forward);
                        if(inBack > backAttackCos)
                        {
                            if(inBack < min)
                            {
                                back_Target = controller;
                                min = inBack;
                            }
                        }
                    }
                }
            }

            return back_Target;
        }
        return null;
    }

    /// <summary>
    /// A target is refused if it is busy with a part attack, already in a back-attack hold, not
    /// back-attackable, without HP, dead, invincible, groggy, or untouchable by its animation
    /// state.
    /// </summary>
    protected bool CheckIfBackAttack(MoveController target)
    {
        if(target.partAttackTo != null)
        {
            return false;
        }

        if(target.BackAttackBy != null || target.BackAttackTo != null || !target.IsBackAttackable)
        {
            return false;
        }

        if(target.hp != null)
        {
            if(target.hp.IsAlive == false)
            {
                return false;
            }

            if(target.hp.IsInvincible == true)
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        if(target.status != null && target.status.IsGroggy == true)
        {
            return false;
        }

        if(target.CharacterAnimation.IsUntouchable())
        {
            return false;
        }

        return true;
    }


	public virtual void NotEnoughStamina()
	{
	}
		
	public virtual void OnPart_Hold(BreakablePart breakable_part)
	{
	}
	
	public virtual void OnPart_Release(BreakablePart breakable_part)
	{
	}
	
    public virtual void OnPart_Hit()
    {
    }

	public virtual void EndPart_Attack()
    {
    }
    
    public virtual void ZoomInCamera(float in_speed, float distance, float hold_time, float out_speed, bool focus_player)
    {
    }

    public virtual void OnPlayerSuccess()
    {
    }

    public virtual void OnPlayerFail()
    {
    }

    /// <summary>
    /// Uses the collider's bounds centre when a collider exists, otherwise the transform position.
    /// CheckGround casts from this point.
    /// </summary>
    public Vector3 GetCenter()
    {
        if(cachedCollider != null)
        {
            return cachedCollider.bounds.center;
        }
        else
        {
            return cachedTransform.position;
        }
    }

    /// <summary>
    /// Layer mask of hostile characters for FindBackAttackTarget. The base value 0 turns that
    /// search off.
    /// </summary>
    public virtual int GetHostileLayers()
    {
        return 0;
    }
}
