// Stand-in for the Unity Gems Mecanim-state framework (Range, the time window of a Mecanim event): written from the project's callers.
using System;

// global namespace, so that MecanimEvents' `Range` names this rather than System.Range
[Serializable]
public struct Range
{
    public float min;
    public float max;

}
