// Stand-in for the Mecanim Event System (MecanimEventData, MecanimEventManager, MecanimEventEmitter): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

public enum MecanimEventParamTypes { None, Int32, Float, String, Boolean }

// One event: when the animator's state (full path, e.g. "Base Layer.Attack.Right_Hook") passes the normalized time, functionName is sent.
[System.Serializable]
public class MecanimEvent
{
    public string state;
    public float normalizedTime;
    public string functionName;
    public MecanimEventParamTypes paramType;
    public int intParam;
    public float floatParam;
    public string stringParam;
    public bool boolParam;

    public object Parameter
    {
        get
        {
            switch (paramType)
            {
                case MecanimEventParamTypes.Int32: return intParam;
                case MecanimEventParamTypes.Float: return floatParam;
                case MecanimEventParamTypes.String: return stringParam;
                case MecanimEventParamTypes.Boolean: return boolParam;
            }
            return null;
        }
    }
}

public class MecanimEventData : MonoBehaviour
{
    public MecanimEvent[] events = new MecanimEvent[0];
}

public static class MecanimEventManager
{
    static MecanimEventData[] eventDataSources = new MecanimEventData[0];

    public static void SetEventDataSource(MecanimEventData[] dataSources)
    {
        eventDataSources = dataSources ?? new MecanimEventData[0];
    }

    // Events of the loaded sources in the state whose time lies in (from, to]; a state's hash is that of its own state machine
    // and name, as Unity 4 gives it ("Attack.Right_Hook" for "Base Layer.Attack.Right_Hook").
    public static List<MecanimEvent> GetEvents(int stateHash, float from, float to)
    {
        var found = new List<MecanimEvent>();
        foreach (MecanimEventData data in eventDataSources)
            if (data != null && data.events != null)
                foreach (MecanimEvent e in data.events)
                    if (Animator.StateHash(e.state) == stateHash && e.normalizedTime > from && e.normalizedTime <= to)
                        found.Add(e);
        return found;
    }
}

// Put beside the Animator: sends the events of the current base-layer state to its object.
public class MecanimEventEmitter : MonoBehaviour
{
    public Animator animator;
    int lastState;
    float lastTime;

    void LateUpdate()
    {
        if (animator == null) animator = GetComponent<Animator>();
        if (animator == null || !animator.enabled) return;
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        float from = info.nameHash == lastState && info.normalizedTime >= lastTime ? lastTime : -1f;
        lastState = info.nameHash;
        lastTime = info.normalizedTime;
        foreach (MecanimEvent e in MecanimEventManager.GetEvents(info.nameHash, from, info.normalizedTime))
            SendMessage(e.functionName, e.Parameter, SendMessageOptions.DontRequireReceiver);
    }
}
