/*
 * Mirrors a unit's movement and animation across the network. The local player's character samples
 * its position, facing, animator state hash and "Speed" value about every 100 ms and sends them
 * through the shared BehaviorClient. Every instance hears all received messages through
 * onBehaviorReceived and queues only those matching its UnitHashString. On a non-host client, a
 * remote unit applies the queued data and eases toward it each frame. The event subscription made
 * in Start is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BehaviorSync : MonoBehaviour {

    Animator animator;

    public string UnitHashString = string.Empty;
    public bool IsMyCharacter;
    Queue<BehaviorInfo> behaviorQueue = new Queue<BehaviorInfo>();

    Vector3 targetPosition = Vector3.zero;
    Vector3 targetForward = Vector3.zero;

    DateTime lastSend = System.DateTime.Now;

    BehaviorInfo behaviorInfo = new BehaviorInfo();

    public bool IsUserCharacter;

	void Start () {

        if (IsMyCharacter)
        {
            // The local character uses the process-wide ID, so its outgoing messages carry the
            // same key that other instances filter on.
            UnitHashString = BehaviorSyncMgr.MyID; 
        }

        // On a non-host client, remote units move only from received data, so local AI and
        // pathfinding are switched off.
        if (!BehaviorClient.Instance.IsHost && !IsMyCharacter)
        {
            if (GetComponent<BehaviorTree>() != null)
                GetComponent<BehaviorTree>().enabled = false;

            if (GetComponent<NavMeshAgent>() != null)
                GetComponent<NavMeshAgent>().enabled = false;     
        }



        BehaviorClient.Instance.onBehaviorReceived += this.onReceiveBehavior;

        animator = GetComponentInChildren<Animator>();
	}

    void onReceiveBehavior(BehaviorInfo bi)
    {
        // Ignores messages for other units and drops new ones once 100 are pending.
        if (behaviorQueue.Count < 100 && bi.unit_sn == UnitHashString)
            behaviorQueue.Enqueue(bi);
    }

    void MoveSmooth()
    {
        // Vector3.zero means no data has arrived yet, so a unit whose target is exactly the origin
        // is not moved.
        if (targetPosition != Vector3.zero)
        {
            // At 60 fps the factor is about 0.167, closing roughly a sixth of the remaining gap
            // each frame instead of snapping.
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 10);
            transform.forward = Vector3.Lerp(transform.forward, targetForward, Time.deltaTime * 10);
        }
    }
	
	// Update is called once per frame
	
	void Update () {
        // Limits sending to at most one message per 100 ms, whatever the frame rate.
        if ((DateTime.Now - lastSend).TotalMilliseconds > 100 
            && IsMyCharacter 
            && transform != null)
        {
            SendBehavior();
            lastSend = DateTime.Now;
        }

        // Only one message is consumed per frame, even on the host or the local character where it
        // is then discarded.
        BehaviorInfo bi = behaviorQueue.Count > 0 ? behaviorQueue.Dequeue() : null;

        if(bi != null && !IsMyCharacter && !BehaviorClient.Instance.IsHost)
        {
            // Shifts x and z by -2.5, e.g. a received (10, 0, 10) becomes a target of (7.5, 0,
            // 7.5).
            targetPosition = new Vector3( bi.position[0] - 2.5f, bi.position[1], bi.position[2]-2.5f);
            targetForward = new Vector3(bi.forward[0], bi.forward[1], bi.forward[2]);

            GetComponentInChildren<CharacterAnimation>().SetCommand(Vector3.forward * bi.speed, Command.None);
            // Restarts the state only when it differs, so repeated messages don't reset an
            // animation already playing.
            if (animator.GetCurrentAnimatorStateInfo(0).nameHash != bi.motionHash)
            {
                animator.Play(bi.motionHash);
            }
        }


        if(!IsMyCharacter && !BehaviorClient.Instance.IsHost)
        {
            MoveSmooth();
        }
	}

    void SendBehavior()
    {
        // The same BehaviorInfo instance is reused and overwritten on every send.
        behaviorInfo.position = new float[] { transform.position.x, transform.position.y, transform.position.z };
        behaviorInfo.forward = new float[] { transform.forward.x, transform.forward.y, transform.forward.z };
        behaviorInfo.motionHash = animator.GetCurrentAnimatorStateInfo(0).nameHash;
        behaviorInfo.speed = animator.GetFloat("Speed");
        behaviorInfo.unit_sn = UnitHashString;

        BehaviorClient.Instance.SendBehavior(behaviorInfo);
    }

    void OnDestroy()
    {
        BehaviorClient.Instance.onBehaviorReceived -= this.onReceiveBehavior;
    }
}
