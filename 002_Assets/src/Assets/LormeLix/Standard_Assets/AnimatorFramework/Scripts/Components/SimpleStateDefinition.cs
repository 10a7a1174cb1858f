/*
 * Builds a plain chainable state definition that keeps coroutines, exit handlers, named functions,
 * delays and update callbacks in members inherited from StateDefinition, returning itself from
 * most builders. It has no animator tick or transition hooks, so When polls through
 * updateFunctions. OnAnimatorStateChange notices an Animator state change by running a coroutine
 * that compares state name hashes each frame.
 */
using System;
using System.Collections;
using RadicalFramework;
using UnityEngine;

public class SimpleStateDefinition : StateDefinition
{
    public SimpleStateDefinition()
    {
    }

    public SimpleStateDefinition Start(Func<System.Collections.IEnumerator> function)
    {
        stateFunctions.Add(function);
        return this;
    }

    public SimpleStateDefinition Finally(Action exitFunction)
    {
        exitActions += exitFunction;
        return this;
    }

    public SimpleStateDefinition Finally(Func<System.Collections.IEnumerator> exitFunction)
    {
        exitFunctions.Add(exitFunction);
        return this;
    }

    /// <summary>
    /// The layer's state info is read each time the named function runs.
    /// </summary>
    public SimpleStateDefinition Register(string functionName, int layer, Action<AnimatorStateInfo> action)
    {
        otherFunctions[functionName] = () => { action(animator.GetCurrentAnimatorStateInfo(layer)); };
        return this;
    }

    public virtual SimpleStateDefinition Register<T>(string functionName, Action<T> action)
    {
        otherParameterFunctions[typeof(T)][functionName] = action;
        return this;
    }

    public SimpleStateDefinition Register(string functionName, Action<AnimatorStateInfo> action)
    {
        // With no layer given, myLayer is read when the function runs.
        otherFunctions[functionName] = () => { action(animator.GetCurrentAnimatorStateInfo(myLayer)); };
        return this;
    }

    public SimpleStateDefinition Register(string functionName, Action action)
    {
        otherFunctions[functionName] = action;
        return this;
    }

    public SimpleStateDefinition RegisterCoroutine(string functionName, Func<System.Collections.IEnumerator> function)
    {
        otherFunctions[functionName] = () => { StateMachineExtensions.StartCoroutine(function()); };
        return this;
    }

    public void Unregister(string functionName)
    {
        otherFunctions.Remove(functionName);
    }

    /// <summary>
    /// Same scheduling as the Mecanim variant: unscaled time is checked before it is added, so
    /// action runs once, on the first update after the total reaches time.
    /// </summary>
    public SimpleStateDefinition RealtimeDelay(float time, Action action)
    {
        startActions += () =>
        {
            var t = 0f;
            bool done = false;
            var realTime = Time.realtimeSinceStartup;
            tempUpdateFunctions += () =>
            {
                if (done) return;
                if (t >= time)
                {
                    action();
                    done = true;
                }
                t += Time.realtimeSinceStartup - realTime;
                realTime = Time.realtimeSinceStartup;
            };
        };
        return this;
    }

    public SimpleStateDefinition Delay(float time, Action action)
    {
        startActions += () =>
        {
            var t = 0f;
            bool done = false;
            tempUpdateFunctions += () =>
            {
                if (done) return;
                if (t >= time)
                {
                    action();
                    done = true;
                }
                t += Time.deltaTime;
            };
        };
        return this;
    }

    public SimpleStateDefinition Update(Action updateFunction)
    {
        updateFunctions += updateFunction;
        return this;
    }

    /// <summary>
    /// Checked on every update, and action runs on each update where the predicate holds.
    /// </summary>
    public SimpleStateDefinition When(Func<bool> predicate, Action action)
    {
        updateFunctions += () =>
        {
            if (predicate()) action();
        };
        return this;
    }

    public SimpleStateDefinition Start(Action function)
    {
        startActions += function;
        return this;
    }

    public static new SimpleStateDefinition New
    {
        get { return new SimpleStateDefinition(); }
    }

    /// <summary>
    /// Calls the passed action after the animationState has changed.
    /// </summary>
    public StateDefinition OnAnimatorStateChange(Action action, int layer = -1)
    {
        // -1 stands for this definition's own layer, which is read here at registration rather
        // than when the coroutine runs.
        if (layer == -1) layer = myLayer;
        stateFunctions.Add(() => CheckAnimatorState(action, layer));
        return this;
    }

    /// <summary>
    /// Records the layer's nameHash when the coroutine starts, then yields one frame at a time
    /// until a different hash appears, and calls action once. Each pass sets
    /// StateDefinition.current back to this definition before checking.
    /// </summary>
    System.Collections.IEnumerator CheckAnimatorState(Action action, int layer)
    {
        var state = animator.GetCurrentAnimatorStateInfo(layer);
        var name = state.nameHash;
        while (true)
        {
            StateDefinition.current = this;
            state = animator.GetCurrentAnimatorStateInfo(layer);
            if (name != state.nameHash) break;
            yield return null;
        }
        action();
    }
}
