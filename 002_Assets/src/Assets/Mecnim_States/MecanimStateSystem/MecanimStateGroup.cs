/*
 * Fans each fluent configuration call out to a list of mecanim states, so one chain of calls sets
 * up several states at once. Every override walks `mecanims` in list order, passes its arguments
 * unchanged to the same method on each member, and returns the group itself. Whatever a member
 * returns is ignored, so a chained call keeps applying to the whole group rather than to any one
 * member. With an empty list every call does nothing and just returns the group.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Because it derives from MecanimState, a group can sit in another group's list, and a call then
/// fans out through each nested level in turn.
/// </summary>
public class MecanimGroup : MecanimState
{
    /// <summary>
    /// Entries must be non-null, since each forwarded call dereferences every element. The list
    /// must not be added to or removed from while a forwarded call is running, because foreach over
    /// a List&lt;T&gt; throws InvalidOperationException once the list changes.
    /// </summary>
    public List<MecanimState> mecanims = new List<MecanimState>();

    /// <summary>
    /// Returns the group typed as StateDefinition, matching the base signature, so chaining after
    /// Remove sees the wider type rather than MecanimState.
    /// </summary>
    public override StateDefinition Remove(object removeObject)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Remove(removeObject);
        }
        return this;
    }

    /// <summary>
    /// The same Action instance goes to every member, so if three members each reach the named
    /// transition, the action can run three times, once per member.
    /// </summary>
    public override MecanimState TransitionInFrom(string stateName, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.TransitionInFrom(stateName, action);
        }
        return this;
    }

    public override MecanimState TransitionOutTo(string stateName, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.TransitionOutTo(stateName, action);
        }
        return this;
    }

    /// <summary>
    /// The group does no timing of its own; each member reads `time` against its own playback. The
    /// same callback can therefore fire at different moments for different members.
    /// </summary>
    public override MecanimState After(float time, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.After(time, action);
        }
        return this;
    }

    /// <summary>
    /// The layer index is handed on without checking; any range rule on it belongs to the members.
    /// </summary>
    public override MecanimState After(float time, int layer, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.After(time, layer, action);
        }
        return this;
    }

    public override MecanimState AfterLoop(float time, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.AfterLoop(time, action);
        }
        return this;
    }

    public override MecanimState AfterLoop(float time, int layer, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.AfterLoop(time, layer, action);
        }
        return this;
    }

    public override MecanimState At(float time, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.At(time, action);
        }
        return this;
    }

    public override MecanimState At(float time, int layer, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.At(time, layer, action);
        }
        return this;
    }

    /// <summary>
    /// minTime and maxTime are passed as given, with no check here that minTime is at most maxTime.
    /// </summary>
    public override MecanimState Between(float minTime, float maxTime, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Between(minTime, maxTime, action);
        }
        return this;
    }

    public override MecanimState Between(float minTime, float maxTime, int layer, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Between(minTime, maxTime, layer, action);
        }
        return this;
    }

    public override MecanimState BetweenLoop(float minTime, float maxTime, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.BetweenLoop(minTime, maxTime, action);
        }
        return this;
    }

    public override MecanimState BetweenLoop(float minTime, float maxTime, int layer, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.BetweenLoop(minTime, maxTime, layer, action);
        }
        return this;
    }

    public override MecanimState Delay(float time, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Delay(time, action);
        }
        return this;
    }

    /// <summary>
    /// This overload and the coroutine overload after it both register the same exit callback on
    /// every member, so a group of two yields two registrations.
    /// </summary>
    public override MecanimState Finally(Action exitFunction)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Finally(exitFunction);
        }
        return this;
    }

    public override MecanimState Finally(Func<IEnumerator> exitFunction)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Finally(exitFunction);
        }
        return this;
    }

    public override MecanimState AnimatorUpdate(Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.AnimatorUpdate(action);
        }
        return this;
    }

    public override MecanimState On(string name, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.On(name, action);
        }
        return this;
    }

    /// <summary>
    /// The int and string OnLayerInfo overloads both forward as is; resolving a layer name to an
    /// index is left to each member.
    /// </summary>
    public override MecanimState OnLayerInfo(int layer, Action<AnimatorStateInfo> action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.OnLayerInfo(layer, action);
        }
        return this;
    }

    public override MecanimState OnLayerInfo(string layer, Action<AnimatorStateInfo> action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.OnLayerInfo(layer, action);
        }
        return this;
    }

    public override MecanimState RealtimeDelay(float time, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.RealtimeDelay(time, action);
        }
        return this;
    }

    public override MecanimState Function(string functionName, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Function(functionName, action);
        }
        return this;
    }

    /// <summary>
    /// T is taken from the action argument and flows through to each member's generic call
    /// unchanged.
    /// </summary>
    public override MecanimState FunctionWithParameters<T>(string functionName, Action<T> action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.FunctionWithParameters(functionName, action);
        }
        return this;
    }

    public override MecanimState FunctionWithStateInfo(string functionName, int layer, Action<AnimatorStateInfo> action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.FunctionWithStateInfo(functionName, layer, action);
        }
        return this;
    }

    /// <summary>
    /// One coroutine factory is registered under the same name on every member, so each member
    /// holds its own registration under that name.
    /// </summary>
    public override MecanimState RegisterCoroutine(string functionName, Func<IEnumerator> function)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.RegisterCoroutine(functionName, function);
        }
        return this;
    }

    /// <summary>
    /// Members get the start callback in list order, index 0 first, and this order matters only if
    /// the members' own code depends on it.
    /// </summary>
    public override MecanimState Start(Action function)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Start(function);
        }
        return this;
    }

    public override MecanimState Start(Func<IEnumerator> function)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Start(function);
        }
        return this;
    }

    public override MecanimState TransitionOut(Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.TransitionOut(action);
        }
        return this;
    }

    public override MecanimState Until(float time, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Until(time, action);
        }
        return this;
    }

    public override MecanimState Until(float time, int layer, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Until(time, layer, action);
        }
        return this;
    }

    public override MecanimState TransitionIn(Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.TransitionIn(action);
        }
        return this;
    }

    public override MecanimState UntilLoop(float time, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.UntilLoop(time, action);
        }
        return this;
    }

    public override MecanimState UntilLoop(float time, int layer, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.UntilLoop(time, layer, action);
        }
        return this;
    }

    public override MecanimState Update(Action updateFunction)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.Update(updateFunction);
        }
        return this;
    }

    /// <summary>
    /// The predicate is handed to every member, so it may be evaluated once per member. A predicate
    /// with side effects, such as one that counts calls, will see more calls than a single state
    /// would make.
    /// </summary>
    public override MecanimState When(Func<bool> predicate, Action action)
    {
        foreach (MecanimState mec in mecanims)
        {
            mec.When(predicate, action);
        }
        return this;
    }
}
