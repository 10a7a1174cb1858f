/*
 * Drives a trigger-activated monster encounter through the states Idle, Detect, Attack, Respawn
 * and End. Each transition fires inspector-configured ComponentBinding groups by reflection and
 * tracks the Spawner components those groups name. A Player entering the trigger starts detection,
 * and a half-second distance poll then either starts the attack or drops the player once they move
 * out of range. Spawners report deaths through DieSpawner and cleanup through EndSpawner. When
 * both tracked lists empty, the mother schedules an endless re-attack, the next queued respawn
 * group, or its own destruction. A key mother also reports to the game manager, and BGM playback
 * is paired through the play_bgm flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Collider))]
public class Mother : MonoBehaviour
{
    private enum State
    {
        None = 0,
        Idle = 1,
        Detect = 2,
        Attack = 3,
        Respawn = 4,
        End = 5,
    }

    /// <summary>
    /// A key mother registers with the game manager in Awake and reports its death and end to it.
    /// </summary>
    public bool is_key = false;

    public bool auto_respawn = true;
    public bool auto_play = false;

    private bool play_bgm = false;

    /// <summary>
    /// Played only through OnPlayBGM, which StartCombat calls when auto_play is set.
    /// </summary>
    public BGM_Priority motherBGM = new BGM_Priority(string.Empty, 100);

    /// <summary>
    /// 0 means the attack bindings fire only once, and -1 means the attack repeats without limit.
    /// Other values fall back to RespawnQueue.
    /// </summary>
    public int respawn_count = 1;
    public float respawn_time = 5f;

    /// <summary>
    /// Filled in Awake from Respawn, split at entries whose component is null.
    /// </summary>
    private Queue<ComponentBinding[]> RespawnQueue = new Queue<ComponentBinding[]>();

    /// <summary>
    /// Every Spawner named in InAttackDistance; once RemoveUnusedSpawner empties it, the mother is
    /// destroyed.
    /// </summary>
    private List<Spawner> all = new List<Spawner>();

    /// <summary>
    /// Spawners currently alive in the encounter; died holds those that have died but not yet
    /// reported EndSpawner.
    /// </summary>
    private List<Spawner> spawned = new List<Spawner>();
    private List<Spawner> died = new List<Spawner>();

    private State state = State.None;

    private GameMgr gm;

    private Transform cachedTransform;

    /// <summary>
    /// Set only after a key mother has reported its death from RemoveUnusedSpawner, so a later
    /// Awake destroys the object instead of registering it.
    /// </summary>
    private bool unused = false;

    public float attack_distance = 10f;

    private float sqr_distance;
    private float sqr_outdistance;

    /// <summary>
    /// HP threshold for OnHelpFriend: a hit leaving remain_hp in (0, help_per] fires it once.
    /// </summary>
    public float help_per;

    public ComponentBinding[] InAttackDistance;
    public ComponentBinding[] InDetectedDistance;
    public ComponentBinding[] OutDetectDistance;
    public ComponentBinding[] OnHelpFriend;
    public ComponentBinding[] OnDieFriend;
    public ComponentBinding[] Respawn;
    public ComponentBinding[] DestroySpawner;
    public ComponentBinding[] DestroyMother;

    /// <summary>
    /// Players currently inside the trigger; set to null once the attack starts, which blocks
    /// further detection.
    /// </summary>
    private List<Transform> detectors = new List<Transform>();

    private Tribe tribe = Tribe.None;

    public Tribe Tribe
    {
        get
        {
            return tribe;
        }
        set
        {
            tribe = value;
        }
    }

    void Awake()
    {
        gm = Util.GetGameManager();

        #region Binding NOT NULL Respawn check

        // Example: A, B, null, C, null queues [A,B] and then [C]. Only entries followed by a
        // null-component separator are queued, and two nulls in a row queue an empty group.
        if (null != Respawn && Respawn.Length > 0)
        {
            List<ComponentBinding> temp = new List<ComponentBinding>();
            for (int i = 0, max = Respawn.Length; i < max; ++i)
            {
                if (null != Respawn[i].component)
                {
                    temp.Add(Respawn[i]);
                }
                else
                {
                    RespawnQueue.Enqueue(temp.ToArray());
                    temp.Clear();
                }
            }
            temp = null;
        }
        #endregion

        if (unused)
        {
            Destroy(this.gameObject);
        }
        else if (is_key)
        {
            gm.RegisterKeyMother(this);
        }

        sqr_distance = attack_distance * attack_distance;

        // Squared release distance, the collider size plus a 2-unit margin. For example, a sphere
        // of radius 8 gives (8+2)² = 100. Other collider types leave it at 0.
        if (collider is SphereCollider)
        {
            SphereCollider sphereCollider = this.collider as SphereCollider;

            sqr_outdistance = (sphereCollider.radius + 2f) * (sphereCollider.radius + 2f);
        }
        else if (collider is BoxCollider)
        {
            BoxCollider boxCollider = this.collider as BoxCollider;

            // A box uses its larger horizontal size, x or z; y is ignored.
            sqr_outdistance = (boxCollider.size.x > boxCollider.size.z) ?
                              (boxCollider.size.x + 2f) * (boxCollider.size.x + 2f) :
                              (boxCollider.size.z + 2f) * (boxCollider.size.z + 2f);
        }

        cachedTransform = transform;

        // InAttackDistance must be assigned, since its Length is read here without a null check.
        for (int i = 0, max = InAttackDistance.Length; i < max; ++i)
        {
            ComponentBinding binding = InAttackDistance[i];

            if (binding.component != null)
            {
                Spawner spawner = binding.component as Spawner;
                if (spawner != null && all.Contains(spawner) == false)
                {
                    all.Add(spawner);
                }
            }
        }
    }

    public void RemoveUnusedSpawner(Spawner spawner)
    {
        if (all.Contains(spawner))
        {
            all.Remove(spawner);
        }

        // Runs after every call, so a mother whose list is already empty is destroyed even when
        // the spawner passed in was not listed.
        if (all.Count == 0)
        {
            if (is_key)
            {
                unused = true;
                gm = Util.GetGameManager();
                gm.KeyMotherDie(this);
            }
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        state = State.Idle;
    }

    IEnumerator CheckDistance()
    {
        // Polls every half second while players are inside, and stops once PlayerDistance reports
        // a state change.
        while (detectors != null && detectors.Count > 0)
        {
            if (PlayerDistance())
            {
                break;
            }

            yield return new WaitForSeconds(0.5f);
        }

        yield return 0;
    }

    void OnSpawn(ComponentBinding[] bindings)
    {
        for (int i = 0, max = bindings.Length; i < max; ++i)
        {
            ComponentBinding binding = bindings[i];

            if (binding.component != null)
            {
                Spawner spawner = binding.component as Spawner;
                // The Contains check keeps a spawner named in several binding groups from being
                // counted twice.
                if (spawner != null && spawned.Contains(spawner) == false)
                {
                    spawned.Add(spawner);
                }
            }
        }
    }

    void OnDespawn(ComponentBinding[] bindings)
    { 
        for (int i=0, max=bindings.Length; i < max; ++i)
        {
            ComponentBinding binding = bindings[i];

            if (binding.component != null)
            {
                Spawner spawner = binding.component as Spawner ;
                if (spawner != null && spawned.Contains(spawner))
                {
                    spawned.Remove(spawner);
                }
            }
        }
    }

    public void InDetect()
    {
        if (state == State.Idle)
        {
            state = State.Detect;

            OnSpawn(this.InDetectedDistance);

            BroadCastEvent(this.InDetectedDistance);

            if (attack_distance > 0f)
            {
                StartCoroutine(CheckDistance());
            }
        }
    }

    public void OutDetect()
    {
        if (state == State.Detect)
        {
            state = State.Idle;

            // Untracks the InDetectedDistance spawners but fires the OutDetectDistance bindings.
            OnDespawn(this.InDetectedDistance);

            BroadCastEvent(this.OutDetectDistance);

            StopCoroutine(CheckDistance());
        }
    }

    public void InAttack()
    {
        // Ignored after End. Otherwise it runs from any state, including the Respawn re-entry
        // scheduled by EndSpawner.
        if (state == State.End) return;

        if (state == State.Detect)
        {
            StopCoroutine(CheckDistance());
        }

        if (detectors != null)
        {
            detectors.Clear();
            detectors = null;
        }

        state = State.Attack;

        if (null != InAttackDistance)
        {
            OnSpawn(InAttackDistance);

            // 발동 할때 몬스터 생성

            BroadCastEvent(this.InAttackDistance);

            // With respawn_count 0 the attack bindings are nulled, so later InAttack calls skip
            // spawning.
            if (respawn_count == 0)
                InAttackDistance = null;
        }

        // The detection bindings are dropped for good once combat begins.
        this.InDetectedDistance = null;
        this.OutDetectDistance = null;
    }

    public void StartCombat()
    {
        if (auto_play)
        {
            OnPlayBGM();
        }

        if (state == State.Detect)
        {
            InAttack();
        }
    }

    public void Hit(float remain_hp)
    {
        // Fires once only; nulling the array blocks later calls.
        if (this.OnHelpFriend != null && OnHelpFriend.Length > 0 && remain_hp > 0f && remain_hp <= help_per)
        {
            OnSpawn(this.OnHelpFriend);
            BroadCastEvent(this.OnHelpFriend);
            this.OnHelpFriend = null;
        }
    }

    public void OnRespawn()
    {
        if (state == State.Respawn)
        {
            // Dequeue needs a group to be queued; EndSpawner schedules this call only when
            // RespawnQueue is non-empty.
            ComponentBinding[] bindings = RespawnQueue.Dequeue();
            OnSpawn(bindings);
            BroadCastEvent(bindings);             // 리스폰일때 생성
        }
    }

    public void DieSpawner(Spawner spawner)
    {
        if (spawned.Contains(spawner))
        {
            // The first tracked death fires OnDieFriend, which is then nulled so it cannot fire
            // again.
            if (this.OnDieFriend != null)
            {
                OnSpawn(OnDieFriend);
                BroadCastEvent(this.OnDieFriend);
                this.OnDieFriend = null;
            }

            this.RemoveSpawner(spawner);
            died.Add(spawner);

            // When the last alive spawner dies, the death is announced before the dead spawners
            // finish through EndSpawner.
            if (spawned.Count == 0)
            {
                OnDieSpawner();
            }
        }
    }

    public void RemoveSpawner(Spawner spawner)
    {
        if (spawned.Contains(spawner))
        {
            spawned.Remove(spawner);
        }
    }

    public void EndSpawner(Spawner spawner)
    {
        died.Remove(spawner);

        // Waits until no spawner is alive or pending. For example, with respawn_count -1 and
        // auto_respawn on, InAttack runs again after respawn_time.
        if (spawned.Count == 0 && died.Count == 0)
        {
            if (state != State.End)
            {
                if (respawn_count == -1)
                {
                    state = State.Respawn;

                    if (auto_respawn)
                        Invoke("InAttack", respawn_time);
                }
                else if (RespawnQueue != null && RespawnQueue.Count > 0)
                {
                    state = State.Respawn;

                    if (auto_respawn)
                        Invoke("OnRespawn", respawn_time);
                }
                else
                {
                    OnStopBGM();
                    state = State.End;
                    spawner.SetState(Spawner.State.End);
                    OnDestroyMother();
                }
            }
            else
            {
                // Reached after OnSuicide has already set End, so it only stops music and destroys
                // the mother.
                OnStopBGM();
                OnDestroyMother();
            }
        }
    }

    public void OnSuicide()
    {
        state = State.End;

        // Clears every pending respawn, including calls already scheduled with Invoke, so nothing
        // revives after End.
        if (respawn_count != 0)
        {
            respawn_count = 0;
            RespawnQueue.Clear();
            CancelInvoke();
        }

        if (spawned.Count > 0)
        {
            // Ends only if each Spawner.OnSuicide call removes that spawner from spawned.
            while (spawned.Count > 0)
            {
                spawned[0].OnSuicide();
            }
        }
        else
        {
            OnDestroyMother();
        }
    }

    void OnDieSpawner()
    {
        if (is_key)
        {
            gm.KeyMotherDie(this);
        }

        BroadCastEvent(DestroySpawner);
    }

    void OnDestroyMother()
    {
        if (is_key)
        {
            gm.KeyMotherEnd();
        }

        BroadCastEvent(DestroyMother);

        Destroy(this.gameObject);
    }

    bool PlayerDistance()
    {
        for (int i = 0, max = detectors.Count; i < max; ++i)
        {
            Transform t = detectors[i];

            // Compared squared to avoid a square root. A non-positive attack_distance skips the
            // attack check, although InDetect never starts polling in that case.
            if (sqr_distance > 0f)
            {
                Vector3 distance = cachedTransform.position - t.position;

                if (distance.sqrMagnitude < sqr_distance)
                {
                    InAttack();
                    return true;
                }
            }

            Vector3 v = cachedTransform.position - t.position;

            // Drops one player who moved beyond sqr_outdistance and stops this pass. Detection
            // ends only once no players remain.
            if (v.sqrMagnitude > sqr_outdistance && state == State.Detect && detectors != null)
            {
                if (detectors.Contains(t))
                {
                    detectors.Remove(t);
                }

                if (detectors.Count == 0)
                {
                    OutDetect();
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    void BroadCastEvent(ComponentBinding[] bindings)
    {
        for (int i=0, max=bindings.Length; i < max; ++i)
        {
            ComponentBinding binding = bindings[i];

            if( null != binding.component)
            {
                // Calls a public, parameterless instance method named binding.method on the bound
                // component. Any return value is discarded.
                binding.component.GetType().InvokeMember( binding.method, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, binding.component, null);
            }
            
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawCube(transform.position, Vector3.one);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attack_distance);
    }

    void OnTriggerEnter(Collider collider)
    {
        if (detectors != null)
        {
            // Only a Player entering while the mother is Idle and the game is not ending is
            // tracked. The first such player starts detection.
            if (collider.CompareTag("Player") && gm.CurProcess != GameMgr.GameProcess.WaitEnd &&
                gm.CurProcess != GameMgr.GameProcess.End && state == State.Idle)
            {
                Transform t = collider.transform;

                if (!detectors.Contains(t))
                {
                    detectors.Add(t);

                    if (detectors.Count == 1)
                    {
                        InDetect();
                    }
                }
            }
        }
    }

    public void OnPlayBGM()
    {
        // The play_bgm flag makes repeated calls harmless and pairs each PlayBGM with at most one
        // StopBGM.
        if (!play_bgm)
        {
            play_bgm = true;
            gm.PlayBGM(this, motherBGM.audio_id, motherBGM.priority);
        }
    }

    public void OnStopBGM()
    {
        if (play_bgm)
        {
            play_bgm = false;
            gm.StopBGM(this, motherBGM.audio_id);
        }
    }
}
