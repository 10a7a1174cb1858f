// Stand-in for the Unity Gems Mecanim-state framework (StateDefinition, StateMachineExtensions): written from the project's callers.
// Compiled into Assembly-CSharp-firstpass (002_Assets) beside the framework's Machine, which it names.
using System;
using System.Collections;
using System.Collections.Generic;
using RadicalFramework;
using UnityEngine;

public class StateDefinition
{
    // the context of the machine step being run, set by Machine before each step
    public static StateDefinition current;
    public static Machine machine;
    public static Animator animator;
    public static Rigidbody rigidbody;
    public static Transform transform;
    public static GameObject gameObject;
    public static float realDeltaTime;

    public static readonly StateDefinition nothing = new StateDefinition();

    public int myLayer;
    public string stateName;

    public List<Func<IEnumerator>> stateFunctions = new List<Func<IEnumerator>>();
    public List<Func<IEnumerator>> exitFunctions = new List<Func<IEnumerator>>();
    public Dictionary<string, Action> otherFunctions = new Dictionary<string, Action>();
    public Index<Type, Dictionary<string, Delegate>> otherParameterFunctions = new Index<Type, Dictionary<string, Delegate>>();

    public event Action startActions = () => { };
    public event Action exitActions = () => { };
    public event Action updateFunctions = () => { };
    // registered by start actions; cleared each time the state starts
    public event Action tempUpdateFunctions = () => { };

    public Action this[string functionName]
    {
        get
        {
            Action action;
            return otherFunctions.TryGetValue(functionName, out action) ? action : null;
        }
    }

    public Action<T> GetAction<T>(string functionName)
    {
        Delegate action;
        return otherParameterFunctions[typeof(T)].TryGetValue(functionName, out action) ? action as Action<T> : null;
    }

    internal virtual void DoStartActions()
    {
        current = this;
        tempUpdateFunctions = () => { };
        startActions();
    }

    internal void DoUpdateFunctions()
    {
        updateFunctions();
        tempUpdateFunctions();
    }

    internal void DoExitActions()
    {
        exitActions();
    }

    public virtual StateDefinition Remove(object removeObject)
    {
        Action action = removeObject as Action;
        startActions -= action;
        exitActions -= action;
        updateFunctions -= action;
        tempUpdateFunctions -= action;
        Func<IEnumerator> function = removeObject as Func<IEnumerator>;
        if (function != null)
        {
            stateFunctions.Remove(function);
            exitFunctions.Remove(function);
        }
        if (action != null)
        {
            foreach (string key in new List<string>(otherFunctions.Keys))
                if (otherFunctions[key] == action) otherFunctions.Remove(key);
        }
        return this;
    }
}

public static class StateMachineExtensions
{
    // runs the coroutine on the current machine, stopped when its state ends
    public static void StartCoroutine(IEnumerator coroutine)
    {
        StateDefinition.machine.Run(coroutine);
    }
}
