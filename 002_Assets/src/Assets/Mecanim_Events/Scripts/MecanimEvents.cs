/*
 * Drives callbacks from one Animator found under this object. Each tick it runs registered
 * per-tick actions and pushes values from registered functions into animator parameters. It then
 * hands each enabled layer's state and transition info to a per-layer AnimationEventInfo. Each
 * tracker compares that info with the previous tick to raise transition-started, transition-ended,
 * state-changed and per-tick events, and fires serialized Event entries as the state's normalized
 * time crosses their ranges. Events are grouped by state hash in Awake, so the events list must be
 * filled before Awake runs.
 */
using System;
using System.Collections.Generic;
using Ixion.LinqLite;
using RadicalFramework;
using UnityEngine;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class MecanimEvents : MonoBehaviour
{
    public bool debugEvents;
    /// <summary>
    /// Set by DoUpdate to the instance being ticked and shared by all instances. The nested
    /// trackers send messages and raise events through it, so it only refers to the right component
    /// during a DoUpdate call.
    /// </summary>
    static MecanimEvents current;
    public static bool masterAllowDebug = true;

    /// <summary>
    /// Encapsulates the current data for an animation layer. This is used to transmit the packet in OnTransitionStarted, OnTransitionEnded etc.
    /// </summary>
    public struct AnimationPacket
    {
        /// <summary>
        /// Returns the layer that the packet relates to.
        /// </summary>
        public int layer;
        /// <summary>
        /// Returns the state name in which the packet relates to.
        /// </summary>
        public int currentState;
        /// <summary>
        /// Returns the new state name in which the packet relates to.
        /// </summary>
        public int nextState;
        /// <summary>
        /// Returns the transition name
        /// </summary>
        public int transition;
        /// <summary>
        /// Determines if the current animation is looping, such as idle or not (ex: death) 
        /// </summary>
        public bool isLooping;
        /// <summary>
        /// The animator this relates to.
        /// </summary>
        public Animator animator;
        /// <summary>
        /// The normalized state time that this layer was on when the packet was generated. This can be greater than 1 for looping states
        /// </summary>
        public float normalizedStateTime;
        /// <summary>
        /// The normalized transition time that this layer was on when the packet was generated. This can be greater than 1 for looping states
        /// </summary>
        public float normalizedTransitionTime;
        /// <summary>
        /// Determines if the packet was in a transition. Most of the time you do not need to check this, as the delegates below
        /// will only run when most appropriate.
        /// </summary>
        public bool isInTransition;
    }

    /// <summary>
    /// Starts with an empty handler so DoUpdate can invoke perTick without a null check; the
    /// animation events below are initialised the same way.
    /// </summary>
    public event Action perTick = delegate
    {
    };

    public void AddPerTickFunction(Action action)
    {
        perTick += action;
    }
    
    public void RemovePerTickFunction(Action action)
    {
        perTick -= action;
    }

    /// <summary>
    /// Stays false until the first LateUpdate, so FixedUpdate does nothing until the component has
    /// been through one LateUpdate, where in edit mode the animator is also looked up.
    /// </summary>
    bool shouldRun;
    /// <summary>
    /// Static, so shared by every instance; after DoUpdate these hold the info read for the last
    /// layer processed.
    /// </summary>
    public static AnimatorStateInfo currentStateInfo;
    public static AnimatorStateInfo nextStateInfo;

    /// <summary>
    /// One flag per animator layer. A layer is processed when its flag is true or its index is past
    /// the end of the list, so an empty list processes every layer. Only edit-mode LateUpdate
    /// resizes it to layerCount, adding entries as true.
    /// </summary>
    public List<bool> layerEnabled = new List<bool>();

    /// <summary>
    /// Returns the animator used for the system.
    /// </summary>
    public Animator animator {
        get; private set;
    }

    public event Action<AnimationPacket> OnTransitionStarted = (a) => { };
    public event Action<AnimationPacket> OnTransitionEnded = (a) => { };
    public event Action<AnimationPacket> OnStateChanged = (a) => { };
    public event Action<AnimationPacket> OnAnimatorTick = (a) => { };
    public event Action<Event> OnEvent = (a) => { };

    public List<Event> events = new List<Event>();
    /// <summary>
    /// Events grouped by Event.nameHash, filled in Awake; trackers read the list for the state they
    /// last recorded.
    /// </summary>
    private RadicalFramework.Index<int, List<Event>> eventMap = new RadicalFramework.Index<int, List<Event>>();
    /// <summary>
    /// Filled through the indexers below; PerformMappings pushes these lists into animator
    /// parameters every tick, keyed by each mapper's name.
    /// </summary>
    private List<FuncMapper<FloatDamping>> floatDampings = new List<FuncMapper<FloatDamping>>();
    private List<FuncMapper<int>> intMappings = new List<FuncMapper<int>>();
    private List<FuncMapper<float>> floatMappings = new List<FuncMapper<float>>();
    private List<FuncMapper<bool>> boolMappings = new List<FuncMapper<bool>>();
    private List<FuncMapper<Vector3>> vectorMappings = new List<FuncMapper<Vector3>>();
    /// <summary>
    /// Per-layer trackers, keyed by layer index, that carry each layer's state between ticks.
    /// </summary>
    private RadicalFramework.Index<int, AnimationEventInfo> eventData = new RadicalFramework.Index<int, AnimationEventInfo>();

    void Awake()
    {
        shouldRun = false;
        // Searches children too, whereas the edit-mode fallback in LateUpdate uses GetComponent on
        // this object only.
        animator = GetComponentInChildren<Animator>();
        if (events != null)
        {
            foreach (Event e in events)
            {
                eventMap[e.nameHash].Add(e);
            }
        }
    }

    void OnDestroy()
    {
        intMappings.Clear();
        boolMappings.Clear();
        vectorMappings.Clear();
        floatMappings.Clear();
    }

    /// <summary>
    /// Setting binds a function to an animator float parameter. The list is searched by name, so
    /// assigning another function to an existing name replaces it instead of adding a second
    /// mapper. Example: this[() =&gt; speed] = "Speed" makes PerformMappings call SetFloat("Speed",
    /// speed) each tick. The getter finds the mapper by comparing delegates with == and returns its
    /// name.
    /// </summary>
    public string this[Func<float> mapping]
    {
        get
        {
            return LinqLite.FirstOrDefault(floatMappings, f => f.function == mapping).name;
        }
        set
        {
            var mapper = LinqLite.FirstOrDefault(floatMappings, f => f.name == value)
                ?? Add(floatMappings, new FuncMapper<float> { function = mapping });
            mapper.name = value;
            mapper.function = mapping;
        }
    }

    /// <summary>
    /// Same name-keyed replace-or-add rule, but the FloatDamping result supplies value, damping and
    /// deltaTime for the damped SetFloat overload.
    /// </summary>
    public string this[Func<FloatDamping> mapping]
    {
        get
        {
            return LinqLite.FirstOrDefault(floatDampings, f => f.function == mapping).name;
        }
        set
        {
            var mapper = LinqLite.FirstOrDefault(floatDampings, f => f.name == value)
                ?? Add(floatDampings, new FuncMapper<FloatDamping> { function = mapping });
            mapper.name = value;
            mapper.function = mapping;
        }
    }

    public string this[Func<bool> mapping]
    {
        get
        {
            return LinqLite.FirstOrDefault(boolMappings, f => f.function == mapping).name;
        }
        set
        {
            var mapper = LinqLite.FirstOrDefault(boolMappings, f => f.name == value)
                ?? Add(boolMappings, new FuncMapper<bool> { function = mapping });
            mapper.name = value;
            mapper.function = mapping;
        }
    }

    public string this[Func<int> mapping]
    {
        get
        {
            return LinqLite.FirstOrDefault(intMappings, f => f.function == mapping).name;
        }
        set
        {
            var mapper = LinqLite.FirstOrDefault(intMappings, f => f.name == value)
                ?? Add(intMappings, new FuncMapper<int> { function = mapping });
            mapper.name = value;
            mapper.function = mapping;
        }
    }

    public string this[Func<Vector3> mapping]
    {
        get
        {
            return LinqLite.FirstOrDefault(vectorMappings, f => f.function == mapping).name;
        }
        set
        {
            var mapper = LinqLite.FirstOrDefault(vectorMappings, f => f.name == value)
                ?? Add(vectorMappings, new FuncMapper<Vector3> { function = mapping });
            mapper.name = value;
            mapper.function = mapping;
        }
    }

    /// <summary>
    /// Appends and returns the item so it can sit on the right of ?? in the indexer setters, giving
    /// the new mapper to configure.
    /// </summary>
    T Add<T>(List<T> list, T item)
    {
        list.Add(item);
        return item;
    }

    void FireOnTransitionStarted(AnimationPacket packet)
    {
        OnTransitionStarted(packet);
    }

    void FireOnTransitionEnded(AnimationPacket packet)
    {
        OnTransitionEnded(packet);
    }

    void FireOnStateChanged(AnimationPacket packet)
    {
        OnStateChanged(packet);
    }

    void FireOnAnimatorTick(AnimationPacket packet)
    {
        OnAnimatorTick(packet);
    }

    void LateUpdate()
    {
        // With ExecuteInEditMode this also runs in the editor, where the animator may be unset.
        // layerEnabled is grown with true entries or trimmed from the end until it matches
        // layerCount. Example: 3 layers and a 1-entry list gives [x, true, true]; 1 layer and a
        // 3-entry list keeps only the first entry.
        if (!Application.isPlaying)
        {
            animator = animator ? animator : GetComponent<Animator>();
            if (layerEnabled.Count != animator.layerCount)
            {
                for (int i = layerEnabled.Count; i < animator.layerCount; i++)
                {
                    layerEnabled.Add(true);
                }
                for (int i = layerEnabled.Count - 1; i >= animator.layerCount; i--)
                {
                    layerEnabled.RemoveAt(i);
                }
            }
        }
        // Lets FixedUpdate run from now on; animators not updating in physics are processed here,
        // once per frame.
        shouldRun = true;
        if (animator.updateMode != AnimatorUpdateMode.AnimatePhysics)
        {
            DoUpdate();
        }
    }

    /// <summary>
    /// Only physics-mode animators tick here, so each FixedUpdate call evaluates the layers again.
    /// </summary>
    void FixedUpdate()
    {
        if (animator.updateMode != AnimatorUpdateMode.AnimatePhysics)
        {
            return;
        }
        if (!shouldRun)
        {
            return;
        }
        DoUpdate();
    }

    void DoUpdate()
    {
        // Must be set before perTick and ProcessLayer, because Event.Process and the events raised
        // by the trackers go through current.
        current = this;
        perTick();
        PerformMappings();
        for (int layer = 0; layer < animator.layerCount; layer++)
        {
            if (layer >= layerEnabled.Count || layerEnabled[layer])
            {
                // The inline assignments store each layer's info into the static fields while
                // passing it on.
                eventData[layer].ProcessLayer(this, layer, animator, animator.IsInTransition(layer),
                    animator.GetAnimatorTransitionInfo(layer),
                    currentStateInfo = animator.GetCurrentAnimatorStateInfo(layer),
                    nextStateInfo = animator.GetNextAnimatorStateInfo(layer));
            }
        }
    }

    public void PerformMappings()
    {
        for (int i = 0, count = floatDampings.Count; i < count; i++)
        {
            var mapper = floatDampings[i];
            var damping = mapper.function();
            // A deltaTime of 0 means use Time.deltaTime. Example: value 1, damping 0.2 and
            // deltaTime 0 call SetFloat(name, 1, 0.2, Time.deltaTime).
            animator.SetFloat(mapper.name, damping.value, damping.damping, damping.deltaTime == 0f ? Time.deltaTime : damping.deltaTime);
        }
        for (int i = 0, count = floatMappings.Count; i < count; i++)
        {
            var mapper = floatMappings[i];
            animator.SetFloat(mapper.name, mapper.function());
        }
        for (int i = 0, count = intMappings.Count; i < count; i++)
        {
            var mapper = intMappings[i];
            animator.SetInteger(mapper.name, mapper.function());
        }
        for (int i = 0, count = boolMappings.Count; i < count; i++)
        {
            var mapper = boolMappings[i];
            animator.SetBool(mapper.name, mapper.function());
        }
    }

    /// <summary>
    /// Serialized trigger tied to a state through nameHash. time is the normalized-time window
    /// (min..max) the tracker tests, and eventMode decides how often it fires.
    /// </summary>
    [Serializable]
    public class Event
    {
        public EventMode eventMode;
        public string state;
        public string layer;
        public int nameHash;
        public Range time;
        public SendMode sendMessage;
        public Component target;
        public string name;
        [HideInInspector]
        public bool expanded = true;

        public bool between
        {
            get { return eventMode == EventMode.Between; }
        }

        /// <summary>
        /// Sends to target when set, else to the given component. name is the method called, and
        /// DontRequireReceiver makes a missing receiver no error. NoMessage matches no case and
        /// sends nothing, though the tracker still raises OnEvent.
        /// </summary>
        public void Process(Component toRunOn)
        {
            toRunOn = target != null ? target : toRunOn;
            switch (sendMessage)
            {
                case SendMode.Broadcast:
                    toRunOn.BroadcastMessage(name, SendMessageOptions.DontRequireReceiver);
                    break;
                case SendMode.SendMessage:
                    toRunOn.SendMessage(name, SendMessageOptions.DontRequireReceiver);
                    break;
                case SendMode.SendUpwards:
                    toRunOn.SendMessageUpwards(name, SendMessageOptions.DontRequireReceiver);
                    break;
            }
        }

        /// <summary>
        /// How ProcessLayer treats an event. RepeatOnLoop compares time wrapped into 0..1, and it
        /// and GuaranteedRepeat are never marked done after passing max. Between fires on every
        /// tick inside its window. Both Guaranteed modes get a Process call when their state is
        /// left before they fired.
        /// </summary>
        public enum EventMode
        {
            OneShot = 0,
            Between = 1,
            RepeatOnLoop = 2,
            GuaranteedOneShot = 3,
            GuaranteedRepeat = 4,
        }

        public enum SendMode
        {
            NoMessage = 0,
            SendMessage = 1,
            SendUpwards = 2,
            Broadcast = 3,
        }
    }

    /// <summary>
    /// Pairs an animator parameter name with the function polled each tick for its value.
    /// </summary>
    class FuncMapper<T>
    {
        public Func<T> function;
        public string name;
    }

    /// <summary>
    /// Per-layer memory between ticks: the recorded state hash and its last normalized time,
    /// whether the layer was in a transition, the expected transition target, and which events have
    /// fired (seen) or finished (done) in the current state.
    /// </summary>
    class AnimationEventInfo
    {
        bool inTransition;
        float lastTime;
        int nextPredictedState;
        HashSet<Event> seen = new HashSet<Event>();
        HashSet<Event> done = new HashSet<Event>();
        /// <summary>
        /// Initial recorded hash. Unless a state hash equals it, the first tick takes the
        /// state-change path and reports this value as the old state.
        /// </summary>
        int stateName = -1111123432;
        /// <summary>
        /// Targets already announced by a transition start, so the state-change path does not
        /// announce them twice.
        /// </summary>
        HashSet<object> transitionedIn = new HashSet<object>();
        HashSet<object> transitionedOut = new HashSet<object>();

        public void ProcessLayer(MecanimEvents parent, int layer, Animator animator, bool isInTransition, AnimatorTransitionInfo transition, AnimatorStateInfo currentState, AnimatorStateInfo nextState)
        {
            var packet = new AnimationPacket
            {
                layer = layer,
                isLooping = currentState.loop,
                animator = animator,
                isInTransition = isInTransition,
                currentState = currentState.nameHash,
                nextState = isInTransition ? nextState.nameHash : 0,
                transition = isInTransition ? transition.nameHash : 0,
                normalizedStateTime = currentState.normalizedTime,
                normalizedTransitionTime = isInTransition ? transition.normalizedTime : 0f
            };

            // Events come from stateName, the previously recorded state. On the tick the state
            // changes, the hashes differ, so lastTime keeps the old state's final time and the old
            // state's events are judged one last time.
            var stateEvents = parent.eventMap[stateName];
            lastTime = stateName == packet.currentState ? currentState.normalizedTime : lastTime;
            var time = lastTime;

            // Example for a OneShot with min 0.5 and max 0.6: at 0.3 nothing happens; at 0.52 it
            // joins seen and fires; at 0.7 it passes max and joins done, so it is skipped until
            // the state change clears the sets.
            for (int i = 0, count = stateEvents.Count; i < count; i++)
            {
                var e = stateEvents[i];
                // Example: RepeatOnLoop at raw time 2.1 gives eventTime 0.1. With min 0.2 the seen
                // entry is dropped below, so the event fires again when time reaches 2.2.
                var eventTime = e.eventMode == Event.EventMode.RepeatOnLoop ? Mathf.Repeat(time, 1f) : time;
                if (seen.Contains(e))
                {
                    if (done.Contains(e))
                    {
                        continue;
                    }
                    // Between events fire again on each tick inside [min, max). Otherwise, once
                    // eventTime is at or below min the entry leaves seen, so the event can fire
                    // again on reaching min.
                    if (e.between && eventTime < e.time.max && eventTime >= e.time.min)
                    {
                        e.Process(current);
                        current.OnEvent(e);
                    }
                    else if (e.time.min >= eventTime)
                    {
                        seen.Remove(e);
                    }
                    // GuaranteedRepeat is also re-armed whenever raw time is below min.
                    if (!e.between && eventTime < e.time.min && e.eventMode == Event.EventMode.GuaranteedRepeat)
                    {
                        seen.Remove(e);
                    }
                    // Passing max ends the event for this visit to the state, except for the two
                    // repeating modes, which stay live to fire again.
                    if (eventTime > e.time.max)
                    {
                        switch (e.eventMode)
                        {
                            case Event.EventMode.RepeatOnLoop:
                            case Event.EventMode.GuaranteedRepeat:
                                break;
                            default:
                                done.Add(e);
                                break;
                        }
                    }
                }
                else if (eventTime >= e.time.min && (!e.between || eventTime <= e.time.max))
                {
                    seen.Add(e);
                    e.Process(current);
                    current.OnEvent(e);
                }
            }

            // Reacts only to the edge into a transition: the start is announced once, and its
            // target is kept for the checks below and recorded in transitionedIn.
            if (inTransition != isInTransition)
            {
                inTransition = isInTransition;
                if (isInTransition)
                {
                    current.OnTransitionStarted(packet);
                    nextPredictedState = packet.nextState;
                    transitionedIn.Add(packet.nextState);
                    // A transition back to the same state keeps the same hash, so stateName is
                    // overwritten. The state-change path then runs this tick, re-arming the
                    // state's events and raising the change events.
                    if (packet.currentState == packet.nextState)
                    {
                        stateName = -1000;
                    }
                }
            }

            // The expected target was replaced: the running transition now heads elsewhere, or the
            // layer is neither in nor heading to that state. A start is reported with the
            // abandoned target as currentState, and the prediction is cleared so this happens
            // once.
            if ((isInTransition && nextPredictedState != 0 && nextPredictedState != packet.nextState) ||
                (nextPredictedState != currentState.nameHash && nextPredictedState != packet.nextState && nextPredictedState != 0))
            {
                var predicted = packet;
                predicted.currentState = nextPredictedState;
                current.OnTransitionStarted(predicted);
                nextPredictedState = 0;
            }

            // The layer now sits in a state other than the recorded one. The old state is reported
            // as ended, and a start is synthesized for moves never announced as a transition
            // start.
            if (currentState.nameHash != stateName)
            {
                nextPredictedState = 0;
                if (!transitionedOut.Contains(stateName))
                {
                    var ended = packet;
                    ended.currentState = stateName;
                    current.OnTransitionEnded(ended);
                }
                else
                {
                    transitionedOut.Remove(stateName);
                }
                if (!transitionedIn.Contains(currentState.nameHash))
                {
                    var started = packet;
                    started.nextState = currentState.nameHash;
                    started.currentState = stateName;
                    current.OnTransitionStarted(started);
                }
                else
                {
                    transitionedIn.Remove(currentState.nameHash);
                }
                // Guaranteed events of the state being left that never fired get Process called
                // now, without OnEvent.
                for (int i = 0, count = stateEvents.Count; i < count; i++)
                {
                    var e = stateEvents[i];
                    if ((e.eventMode == Event.EventMode.GuaranteedRepeat || e.eventMode == Event.EventMode.GuaranteedOneShot) && !seen.Contains(e))
                    {
                        e.Process(current);
                    }
                }
                // Clearing both sets re-arms every event for the next state visit.
                seen.Clear();
                done.Clear();
                // The state-changed packet carries the new hash in both currentState and
                // nextState.
                var changed = packet;
                changed.nextState = packet.currentState;
                stateName = currentState.nameHash;
                current.OnStateChanged(changed);
            }

            // Raised on every processed tick for this layer, after any other events.
            current.OnAnimatorTick(packet);
        }
    }
}
