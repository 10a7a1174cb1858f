// Stand-in for the Mecanim Event System (MecanimEventData, MecanimEventManager): written from the project's callers; the data objects are kept, nothing in the project dispatches from them.
using UnityEngine;

public class MecanimEventData : MonoBehaviour { }

public static class MecanimEventManager
{
    static MecanimEventData[] eventDataSources = new MecanimEventData[0];

    public static void SetEventDataSource(MecanimEventData[] dataSources)
    {
        eventDataSources = dataSources ?? new MecanimEventData[0];
    }
}
