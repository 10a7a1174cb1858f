/*
 * Wraps a character's Animator for its MoveController owner. Init finds the Animator and
 * MecanimStates, and Reset returns to Idle and rebuilds the dummy-name cache. Several play methods
 * clear the command and stop the owner before starting a layer-0 state. Update reports to the
 * owner when layer 0 leaves the back-attack or part-attack state. Dummy transforms anchor
 * particles, which come from the owner's pool when possible, and animation events are forwarded to
 * an owner on a different object.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

// base of every character's animation: owner, Mecanim states, commands, hit/state queries, dummies and particles
public class CharacterAnimation : MonoBehaviour
{
	public GameObject[] particlePrefabs;

	protected MoveController owner;
	protected Animator animator;
	protected MecanimStates states;
	/// <summary>
	/// Starts true and is cleared after the first Reset that finds MecanimStates, so SetMecanim
	/// runs once per component.
	/// </summary>
	protected bool initMecanim = true;
	protected Command curCommand = Command.None;
	protected Dictionary<string, GameObject> particlePrefabList = new Dictionary<string, GameObject>();
	protected Dictionary<string, Transform> dummyObjects = new Dictionary<string, Transform>();

	protected int idle_State = Animator.StringToHash("Base Layer.Idle");
	protected int run_State = Animator.StringToHash("Base Layer.Run");
	protected int wait_State = Animator.StringToHash("Base Layer.Wait");
	protected int encounter_State = Animator.StringToHash("Base Layer.Encounter");
	protected int die_State = Animator.StringToHash("Base Layer.Die");
	protected int falling_State = Animator.StringToHash("Base Layer.Falling");
	protected int hit1_State = Animator.StringToHash("Hit.Hit1");
	protected int hit2_State = Animator.StringToHash("Hit.Hit2");
	protected int hit3_State = Animator.StringToHash("Hit.Hit3");
	protected int explode_State = Animator.StringToHash("Hit.Explode");
	protected int backHit_State = Animator.StringToHash("Hit.BackHit");
	protected int backAttack_State = Animator.StringToHash("Base Layer.Back_Attack");
	protected int backHold_State = Animator.StringToHash("Base Layer.Back_Hold");
	protected int partAttack_State = Animator.StringToHash("Base Layer.Part_Attack");
	protected int missionSuccess_State = Animator.StringToHash("Base Layer.Mission_Success");
	protected int missionFail_State = Animator.StringToHash("Base Layer.Mission_Fail");

	private bool paused;
	private int lastState;

	public virtual void Init(MoveController owner)
	{
		this.owner = owner;

		// Falls back to a child Animator when none sits on this object, while MecanimStates is
		// looked up on this object only.
		animator = GetComponent<Animator>();
		if (animator == null)
			animator = GetComponentInChildren<Animator>();
		states = GetComponent<MecanimStates>();
	}

	public virtual void Reset()
	{
		paused = false;
		ClearAll();
		SetDummyObjects();

		if (animator != null)
		{
			animator.enabled = true;
			// Clears Stun before playing Idle, so a Stun bool left set by Stun does not carry past
			// the Reset.
			animator.SetBool("Stun", false);
			animator.Play(idle_State, 0);
		}

		if (initMecanim && states != null)
		{
			SetMecanim();
			initMecanim = false;
		}
	}

	protected virtual void SetMecanim()
	{
		// Registers a delegate, not a value: it reads curCommand when invoked, so SetCommand and
		// ClearAll changes are seen without registering again.
		states[() => (int)curCommand] = "Command";
	}

	protected virtual void Update()
	{
		if (animator == null || owner == null)
			return;

		// the grab and the part attack end when their motion ends
		int state = animator.GetCurrentAnimatorStateInfo(0).nameHash;
		// Only a change of layer-0 state matters. Example: frames in Back_Attack, Back_Attack,
		// then Idle call EndBack_Attack once, on the Idle frame, and lastState then becomes Idle.
		if (state == lastState)
			return;

		if (lastState == backAttack_State)
			owner.EndBack_Attack();
		else if (lastState == partAttack_State)
			owner.EndPart_Attack();
		lastState = state;
	}

	#region Commands
	public virtual void SetCommand(Vector3 vel, Command cmd)
	{
		curCommand = cmd;
	}

	public virtual void ClearAll()
	{
		curCommand = Command.None;
	}

	public virtual void Stop()
	{
		if (owner != null)
			owner.Move(Vector3.zero);
	}
	#endregion

	#region States
	protected bool IsState(int hash)
	{
		return animator != null && animator.GetCurrentAnimatorStateInfo(0).nameHash == hash;
	}

	protected void PlayState(int hash)
	{
		if (animator != null)
			animator.Play(hash, 0);
	}

	public void PlayAnimation(string name)
	{
		// Names without a dot get the Base Layer prefix, so Idle becomes Base Layer.Idle while
		// Hit.Hit1 is hashed as given; a null name throws from IndexOf.
		PlayState(Animator.StringToHash(name.IndexOf(".") >= 0 ? name : "Base Layer." + name));
	}

	public void Idle() { PlayState(idle_State); }
	public virtual void Encounter() { PlayState(encounter_State); }
	public void WaitMotion() { PlayState(wait_State); }
	public virtual void Groggy() { }
	public virtual void WakeUp() { PlayState(Animator.StringToHash("Base Layer.WakeUp")); }

	public virtual void Hit(Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack)
	{
	}

	public virtual void Die()
	{
		// Clears the command and halts the owner before the death motion, so no movement command
		// carries into it; Stun, the back and part methods and the mission methods follow the same
		// order.
		ClearAll();
		Stop();
		PlayState(die_State);
	}

	public void Revive()
	{
		ClearAll();
		PlayState(idle_State);
	}

	public void Falling()
	{
		if (!IsFalling())
			PlayState(falling_State);
	}

	public void Stun()
	{
		ClearAll();
		Stop();
		// Stun is driven by an Animator bool rather than a direct Play, and ReleaseStun or Reset
		// clear it.
		if (animator != null)
			animator.SetBool("Stun", true);
	}

	public void ReleaseStun()
	{
		if (animator != null)
			animator.SetBool("Stun", false);
	}

	public void Pause()
	{
		paused = true;
		if (animator != null)
			animator.enabled = false;
	}

	public void Resume()
	{
		paused = false;
		if (animator != null)
			animator.enabled = true;
	}

	public bool IsPause()
	{
		return paused;
	}

	public void Back_Attack()
	{
		ClearAll();
		Stop();
		PlayState(backAttack_State);
	}

	public void Back_Hold()
	{
		ClearAll();
		Stop();
		PlayState(backHold_State);
	}

	public void Back_Release()
	{
		PlayState(idle_State);
	}

	public void Part_Attack()
	{
		ClearAll();
		Stop();
		PlayState(partAttack_State);
	}

	public virtual void Part_Hold() { }
	public virtual void Part_Hit() { }
	public virtual void Part_Release(BodyParts part) { }

	public void Mission_Success()
	{
		ClearAll();
		Stop();
		PlayState(missionSuccess_State);
	}

	public void Mission_Fail()
	{
		ClearAll();
		Stop();
		PlayState(missionFail_State);
	}
	#endregion

	#region Queries
	public virtual bool IsAttacking() { return false; }
	public virtual bool IsGuarding() { return false; }
	public bool IsFalling() { return IsState(falling_State); }

	public virtual bool IsKnockdown()
	{
		return IsState(explode_State);
	}

	public virtual bool IsUntouchable()
	{
		return IsState(die_State) || IsState(partAttack_State) || IsState(missionSuccess_State);
	}

	public bool IsHitState()
	{
		return IsState(hit1_State) || IsState(hit2_State) || IsState(hit3_State) || IsState(explode_State) || IsState(backHit_State);
	}

	// true when the current hit motion must not be replaced by hit_state
	public bool IsHitting(int hit_state)
	{
		if (animator == null)
			return false;

		int cur = animator.GetCurrentAnimatorStateInfo(0).nameHash;
		// Example: in Hit2, a Hit1 request returns true and Hit2 keeps playing, while a Hit3
		// request returns false; in Hit3 or Explode every request returns true.
		if (cur == hit_state || cur == hit3_State || cur == explode_State)
			return true;
		if (cur == hit2_State && hit_state == hit1_State)
			return true;
		return false;
	}
	#endregion

	#region Dummies and particles
	public void SetDummyObjects()
	{
		dummyObjects.Clear();

		Transform root = owner != null ? owner.transform : transform;
		// Includes inactive children; each Dummy is given the owner, and when names repeat the
		// first one found keeps the cache slot.
		foreach (Dummy dummy in root.GetComponentsInChildren<Dummy>(true))
		{
			dummy.Init(owner);
			if (!dummyObjects.ContainsKey(dummy.name))
				dummyObjects.Add(dummy.name, dummy.transform);
		}
	}

	public Transform GetDummyObject(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;

		Transform dummy = null;
		// Cached entries that compare null, as a destroyed Unity object does, fall through to a
		// recursive search, and search results are not added to the cache.
		if (dummyObjects.TryGetValue(name, out dummy) && dummy != null)
			return dummy;

		return Util.FindRecursively(owner != null ? owner.transform : transform, name);
	}

	public virtual void SetParticlePrefabs()
	{
		if (particlePrefabs == null)
			return;

		foreach (GameObject prefab in particlePrefabs)
		{
			if (prefab != null)
				AddParticlePrefab(prefab.name, prefab);
		}
	}

	protected void AddParticlePrefab(string name, GameObject prefab)
	{
		// Indexer assignment, so a later prefab with the same name replaces the earlier entry;
		// pool registration happens only when there is an owner.
		particlePrefabList[name] = prefab;
		if (owner != null)
			Pools.AddToParticlePool(owner.GUID, prefab);
	}

	public Transform CreateParticle(Transform prefab, string dummy_name, bool attach)
	{
		if (prefab == null)
			return null;

		Transform at = GetDummyObject(dummy_name);
		if (at == null)
			at = owner != null ? owner.transform : transform;

		GameObject effect = null;
		// Pooling needs both an owner, for its GUID, and the Particle tag; otherwise, or when the
		// pool returns null, a fresh instance is made.
		if (owner != null && prefab.CompareTag("Particle"))
			effect = Pools.SpawnParticle(owner.GUID, prefab.gameObject, at.position, at.rotation);
		if (effect == null)
			effect = Instantiate(prefab.gameObject, at.position, at.rotation) as GameObject;

		effect.SetActive(true);
		if (attach)
			effect.transform.parent = at;
		return effect.transform;
	}
	#endregion

	#region Mecanim events (sent to the animator's object)
	bool ForwardEvent()
	{
		// Forwards only when the owner is on a different object from this component; when they
		// share one, an event delivered there already reaches the owner, and forwarding would call
		// it twice.
		return owner != null && owner.gameObject != gameObject;
	}

	void PlayAction(string action_name) { if (ForwardEvent()) owner.PlayAction(action_name); }
	void StartBodyAction(string action_name) { if (ForwardEvent()) owner.StartBodyAction(action_name); }
	void EndBodyAction(string action_name) { if (ForwardEvent()) owner.EndBodyAction(action_name); }
	void ResumeStamina(float value) { if (ForwardEvent()) owner.ResumeStamina(value); }
	void RecoverHP(float add) { if (ForwardEvent()) owner.RecoverHP(add); }

	void PlayParticle(string particle_name)
	{
		GameObject prefab = null;
		// The event's name is both the prefab key and the dummy name: unknown names do nothing,
		// and a missing dummy places the effect at the owner.
		if (particlePrefabList.TryGetValue(particle_name, out prefab))
			CreateParticle(prefab.transform, particle_name, false);
	}
	#endregion
}
