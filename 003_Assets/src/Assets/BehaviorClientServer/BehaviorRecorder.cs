/*
 * Records or replays the movement and animation state of every active object that has a
 * MoveController. At most once per 100 ms, Update either captures all such units as a
 * BehaviorFrame in the container's queue, or dequeues one frame and applies it. In replay mode,
 * Start loads the container from JSON at file_path. In record mode, OnDestroy writes it back to
 * the same path, so a recording reaches disk only when the component is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BMNet;
using System;
using System.IO;

[Serializable]
public class BehaviorContainer
{
    /// <summary>
    /// Frames are kept in capture order. Replay consumes them by dequeuing, so a loaded container
    /// can be played only once.
    /// </summary>
    public Queue<BehaviorFrame> behaviorFrames = new Queue<BehaviorFrame>();

    public int TotalFrames
    {
        get { return behaviorFrames.Count; }
    }

    public int TotalSeconds
    {
        // Integer division by two, so 5 frames report 2 seconds.
        get { return behaviorFrames.Count / 2; }
    }

    public void AddFrame(BehaviorFrame frame)
    {
        behaviorFrames.Enqueue(frame);
    }

}

[Serializable]
public class BehaviorFrame
{
    public List<BehaviorData> behaviors = new List<BehaviorData>();

    public void AddData(BehaviorData behaviorData)
    {
        behaviors.Add(behaviorData);
    }
}

[Serializable]
public class BehaviorData
{
    /// <summary>
    /// On replay this is matched against MoveController.GUID to find the unit.
    /// </summary>
    public string unit_sn;
    /// <summary>
    /// Vectors are stored as x, y and z at indexes 0, 1 and 2.
    /// </summary>
    public float[] forward;
    public float[] position;
    public int motionHash;
    public float speed;
    public int command;
}

public class BehaviorRecorder : MonoBehaviour {

    /// <summary>
    /// In replay mode this is replaced wholesale by the container loaded from the file.
    /// </summary>
    BehaviorContainer behaviorContainer = new BehaviorContainer();

    public bool isRePlay = false;

    public string file_path = string.Empty;

    /// <summary>
    /// Time of the last record or replay step; Update uses it to limit work to one step per 100 ms.
    /// </summary>
    DateTime lastSend = System.DateTime.Now;

    void Start()
    {
        if(isRePlay)
        {
            string json = File.OpenText(file_path).ReadToEnd();
            
            behaviorContainer = json.Deserialize<BehaviorContainer>();
        }
    }

	// Update is called once per frame
    void Update()
    {
        // The interval is checked once per frame, so a slow frame stretches the gap between steps
        // beyond 100 ms.
        if ((DateTime.Now - lastSend).TotalMilliseconds >= 100)
        {
            if (isRePlay)
                PlayPer500ms();
            else
                RecordPer500ms();

            lastSend = DateTime.Now;
        }
    }

    void PlayPer500ms()
    {
        // Once the queue is empty, replay does nothing further.
        if (behaviorContainer.behaviorFrames.Count > 0)
        {
            var behaviors = GetBehaviors();

            var frame = behaviorContainer.behaviorFrames.Dequeue();

            frame.behaviors.ForEach(bd =>
                {
                    // Recorded entries with no matching unit are skipped, and units without an
                    // entry in this frame are left alone.
                    var monster = behaviors.Find(x => x.GetComponent<MoveController>().GUID.Equals(bd.unit_sn));
                    if (monster != null)
                    {
                        if (monster.GetComponent<BehaviorTree>() != null)
                        {
                            // The behavior tree is paused so its AI does not move the unit away
                            // from the recorded pose.
                            monster.GetComponent<BehaviorTree>().resumeBehavior(true);
                            monster.GetComponent<BehaviorTree>().IsPaused = true;
                        }

                        if(monster.GetComponent<NavMeshAgent>() != null)
                        {
                            // The NavMeshAgent is disabled so it does not pull the unit back while
                            // its transform is set directly.
                            monster.GetComponent<NavMeshAgent>().enabled = false;
                        }

                        monster.transform.position = new Vector3(bd.position[0], bd.position[1], bd.position[2]);
                        monster.transform.forward = new Vector3(bd.forward[0], bd.forward[1], bd.forward[2]);

                        monster.GetComponentInChildren<CharacterAnimation>().SetCommand(Vector3.forward * bd.speed, (Command)bd.command);
                        monster.GetComponentInChildren<Animator>().SetInteger("Command", bd.command);
                        monster.GetComponentInChildren<Animator>().SetFloat("Speed", bd.speed);

                        // Play restarts the state, so it is called only when the recorded state
                        // differs from the current one.
                        if (monster.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).nameHash != bd.motionHash)
                        {
                            monster.GetComponentInChildren<Animator>().Play(bd.motionHash);
                        }
                    }
                });
        }
        
    }

    void RecordPer500ms()
    {
        // A frame is enqueued on every step, even when no units are found, so empty frames still
        // take up replay steps.
        BehaviorFrame frame = new BehaviorFrame();

        GetBehaviors().ForEach(gobj =>
            {
              MoveController controller  = gobj.GetComponent<MoveController>();
              Animator animator = gobj.GetComponentInChildren<Animator>();

            

              BehaviorData data = new BehaviorData()
              {
                  unit_sn = controller.GUID,
                  forward = new float[] { controller.transform.forward.x, controller.transform.forward.y, controller.transform.forward.z },
                  position = new float[] { controller.transform.position.x, controller.transform.position.y, controller.transform.position.z },
                  speed = animator.GetFloat("Speed"),
                  command = animator.GetInteger("Command"),
                  motionHash = animator.GetCurrentAnimatorStateInfo(0).nameHash
              };

              frame.AddData(data);
            });

        behaviorContainer.AddFrame(frame);
    }
       

    List<GameObject> GetBehaviors()
    {
        // Scans every active GameObject on each call, so the cost grows with the size of the
        // scene.
        var monsters = GameObject.FindObjectsOfType<GameObject>().ToList().FindAll(x => x.GetComponent<MoveController>() != null);

        return monsters;
    }

    void OnDestroy()
    {
        // In recording mode, file_path is overwritten with the whole container as text.
        if (!isRePlay)
        {
            var writer = File.CreateText(file_path);
            writer.WriteLine(behaviorContainer.Serialize());
            writer.Close();
        }
    }
}
