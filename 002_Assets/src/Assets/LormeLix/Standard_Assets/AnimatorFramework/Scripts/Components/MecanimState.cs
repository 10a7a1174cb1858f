/*
 * Builds a chainable state definition whose callbacks follow Animator state progress. Each builder
 * wraps its callback in a closure, adds it to a shared event or index, and returns the same
 * instance for chaining. The gated builders Until, After, Between and At add their handlers to
 * tempTickFunctions from inside a start action, so the handlers are rebuilt on each start. The
 * loop variants, When and AnimatorUpdate go straight onto tickFunctions. DoTick runs the lasting
 * tick handlers, then the temporary ones, while DoTransitionIn and DoTransitionOut run general
 * handlers before those keyed to one Animator state hash.
 */
using System;
using System.Collections.Generic;
using RadicalFramework;
using UnityEngine;

/// <summary>
/// An extended version of the machine that is specifically designed for Mecanim events
/// Note that all times are normalized!
/// </summary>
public class MecanimState : StateDefinition
{
    public MecanimState()
    {
    }

    /// <summary>
    /// Shares the base class's static current slot; the getter casts with as, so it yields null
    /// when the current definition is some other StateDefinition type.
    /// </summary>
    public static new MecanimState current
    {
        set { StateDefinition.current = value; }
        get { return StateDefinition.current as MecanimState; }
    }

    /// <summary>
    /// Appends to the list stored under eventName; the index is used directly with no existence
    /// check, and repeated calls with one name add more actions rather than replacing one.
    /// </summary>
    public virtual MecanimState On(string eventName, Action action)
    {
        eventFunctions[eventName].Add(action);
        return this;
    }

    /// <summary>
    /// Runs action on every tick while the default state info's normalized time is at or below
    /// time, then stops for the rest of this entry. The closure is built inside a start action, so
    /// done and initialized are fresh on each start. With time 0.5, readings 0.8, 0.1, 0.3, 0.6
    /// give skip, fire, fire, finish.
    /// </summary>
    public virtual MecanimState Until(float time, Action action)
    {
        startActions += () =>
        {
            var done = false;
            var initialized = false;
            tempTickFunctions += () =>
            {
                if (done)
                    return;
                var state = MecanimEvents.currentStateInfo;
                // A reading already past the threshold is ignored until one strictly below it is
                // seen, so the window only opens once progress has been observed before the
                // threshold.
                if (!initialized)
                {
                    if (state.normalizedTime < time)
                    {
                        initialized = true;
                    }
                    else
                        return;
                }
                if (state.normalizedTime > time)
                {
                    done = true;
                }
                else
                {
                    action();
                }
            };
        };
        return this;
    }

    /// <summary>
    /// Unlike Until there is no done flag, so once armed, action runs on every tick whose
    /// normalized time exceeds time. With time 0.3, readings 0.1, 0.2, 0.4, 0.6 give arm, nothing,
    /// fire, fire.
    /// </summary>
    public virtual MecanimState After(float time, Action action)
    {
        startActions += () =>
        {
            var initialized = false;
            tempTickFunctions += () =>
            {
                var state = MecanimEvents.currentStateInfo;
                if (!initialized)
                {
                    if (state.normalizedTime < time)
                    {
                        initialized = true;
                    }
                    else
                        return;
                }
                if (state.normalizedTime > time)
                {
                    action();
                }
            };
        };
        return this;
    }

    /// <summary>
    /// Armed only by a reading strictly below minTime, so a first reading exactly at minTime does
    /// not arm it. After that it fires on each tick inside the half-open range [minTime, maxTime),
    /// and ticks outside that range do nothing.
    /// </summary>
    public virtual MecanimState Between(float minTime, float maxTime, Action action)
    {
        startActions += () =>
        {
            var initialized = false;
            tempTickFunctions += () =>
            {
                var state = MecanimEvents.currentStateInfo;
                if (!initialized)
                {
                    if (state.normalizedTime < minTime)
                    {
                        initialized = true;
                    }
                    else
                        return;
                }
                if (state.normalizedTime >= minTime && state.normalizedTime < maxTime)
                {
                    action();
                }
            };
        };
        return this;
    }

    /// <summary>
    /// Same gating as the unlayered Until, but each tick reads the Animator's current state info
    /// for the captured layer instead of MecanimEvents.currentStateInfo.
    /// </summary>
    public virtual MecanimState Until(float time, int layer, Action action)
    {
        startActions += () =>
        {
            var done = false;
            var initialized = false;
            tempTickFunctions += () =>
            {
                if (done)
                    return;
                var state = animator.GetCurrentAnimatorStateInfo(layer);
                if (!initialized)
                {
                    if (state.normalizedTime < time)
                    {
                        initialized = true;
                    }
                    else
                        return;
                }
                if (state.normalizedTime > time)
                {
                    done = true;
                }
                else
                {
                    action();
                }
            };
        };
        return this;
    }

    /// <summary>
    /// Layered counterpart of After; the layer is captured and queried on every tick.
    /// </summary>
    public virtual MecanimState After(float time, int layer, Action action)
    {
        startActions += () =>
        {
            var initialized = false;
            tempTickFunctions += () =>
            {
                var state = animator.GetCurrentAnimatorStateInfo(layer);
                if (!initialized)
                {
                    if (state.normalizedTime < time)
                    {
                        initialized = true;
                    }
                    else
                        return;
                }
                if (state.normalizedTime > time)
                {
                    action();
                }
            };
        };
        return this;
    }

    /// <summary>
    /// Layered counterpart of Between, with the same arming rule against minTime.
    /// </summary>
    public virtual MecanimState Between(float minTime, float maxTime, int layer, Action action)
    {
        startActions += () =>
        {
            var initialized = false;
            tempTickFunctions += () =>
            {
                var state = animator.GetCurrentAnimatorStateInfo(layer);
                if (!initialized)
                {
                    if (state.normalizedTime < minTime)
                    {
                        initialized = true;
                    }
                    else
                        return;
                }
                if (state.normalizedTime >= minTime && state.normalizedTime < maxTime)
                {
                    action();
                }
            };
        };
        return this;
    }

    /// <summary>
    /// Loop variants compare only the fractional part of normalized time, taken with Mathf.Repeat,
    /// so 2.25 is treated as 0.25 and the check repeats on each animation cycle. They have no
    /// arming step and go onto tickFunctions, which DoStartActions does not clear.
    /// </summary>
    public virtual MecanimState UntilLoop(float time, Action action)
    {
        tickFunctions += () =>
        {
            var state = MecanimEvents.currentStateInfo;
            if (Mathf.Repeat(state.normalizedTime, 1f) < time)
            {
                action();
            }
        };
        return this;
    }

    public virtual MecanimState AfterLoop(float time, Action action)
    {
        tickFunctions += () =>
        {
            var state = MecanimEvents.currentStateInfo;
            // With time 0.5, readings 2.25 and 2.75 map to 0.25 and 0.75, so only the second
            // fires.
            if (Mathf.Repeat(state.normalizedTime, 1f) > time)
            {
                action();
            }
        };
        return this;
    }

    public virtual MecanimState BetweenLoop(float minTime, float maxTime, Action action)
    {
        tickFunctions += () =>
        {
            var state = MecanimEvents.currentStateInfo;
            if (Mathf.Repeat(state.normalizedTime, 1f) >= minTime && Mathf.Repeat(state.normalizedTime, 1f) < maxTime)
            {
                action();
            }
        };
        return this;
    }

    /// <summary>
    /// The layered loop variants read the given layer's state info on each tick; the wrapping and
    /// comparisons match the unlayered ones.
    /// </summary>
    public virtual MecanimState UntilLoop(float time, int layer, Action action)
    {
        tickFunctions += () =>
        {
            var state = animator.GetCurrentAnimatorStateInfo(layer);
            if (Mathf.Repeat(state.normalizedTime, 1f) < time)
            {
                action();
            }
        };
        return this;
    }

    public virtual MecanimState AfterLoop(float time, int layer, Action action)
    {
        tickFunctions += () =>
        {
            var state = animator.GetCurrentAnimatorStateInfo(layer);
            if (Mathf.Repeat(state.normalizedTime, 1f) > time)
            {
                action();
            }
        };
        return this;
    }

    public virtual MecanimState BetweenLoop(float minTime, float maxTime, int layer, Action action)
    {
        tickFunctions += () =>
        {
            var state = animator.GetCurrentAnimatorStateInfo(layer);
            if (Mathf.Repeat(state.normalizedTime, 1f) >= minTime && Mathf.Repeat(state.normalizedTime, 1f) < maxTime)
            {
                action();
            }
        };
        return this;
    }

    /// <summary>
    /// Fires action once per entry, on the first armed tick at or past time. Arming uses &lt;=
    /// instead of &lt;, so a first reading exactly at time arms and fires on the same tick. With
    /// time 0.5, readings 0.9, 0.2, 0.4, 0.55 give skip, arm, wait, fire.
    /// </summary>
    public virtual MecanimState At(float time, Action action)
    {
        startActions += () =>
        {
            var initialized = false;
            var done = false;
            tempTickFunctions += () =>
            {
                if (done)
                    return;
                var state = MecanimEvents.currentStateInfo;
                if (!initialized)
                {
                    if (state.normalizedTime <= time)
                    {
                        initialized = true;
                    }
                    else
                        return;
                }
                if (state.normalizedTime >= time)
                {
                    // Because done is set before the call, the action is not run again on later
                    // ticks even if it throws.
                    done = true;
                    action();
                }
            };
        };
        return this;
    }

    public virtual MecanimState At(float time, int layer, Action action)
    {
        startActions += () =>
        {
            // isLess plays the part that initialized plays in the unlayered At; the arming and
            // firing rules are the same.
            var isLess = true;
            var done = false;
            tempTickFunctions += () =>
            {
                if (done)
                    return;
                var state = animator.GetCurrentAnimatorStateInfo(layer);
                if (isLess)
                {
                    if (state.normalizedTime <= time)
                    {
                        isLess = false;
                    }
                    else
                        return;
                }
                if (state.normalizedTime >= time)
                {
                    done = true;
                    action();
                }
            };
        };
        return this;
    }

    public virtual MecanimState OnLayerInfo(int layer, Action<AnimatorStateInfo> action)
    {
        // The state info is fetched on each tick, so action always sees the layer's state as it is
        // at that moment.
        tickFunctions += () => { action(animator.GetCurrentAnimatorStateInfo(layer)); };
        return this;
    }

    /// <summary>
    /// Resolves the name by scanning every layer. Each layer whose name matches gets its own
    /// handler, and a name that matches no layer adds nothing.
    /// </summary>
    public virtual MecanimState OnLayerInfo(string layer, Action<AnimatorStateInfo> action)
    {
        int i;
        for (i = 0; i < animator.layerCount; i++)
        {
            if (animator.GetLayerName(i) != layer)
                continue;
            // Copying i is needed because a C# for loop keeps one shared variable, so capturing i
            // directly would hand every handler the final value, animator.layerCount.
            var layerIndex = i;
            tickFunctions += () => { action(animator.GetCurrentAnimatorStateInfo(layerIndex)); };
        }
        return this;
    }

    /// <summary>
    /// Stores the factory rather than an enumerator.
    /// </summary>
    public virtual MecanimState Start(Func<System.Collections.IEnumerator> function)
    {
        stateFunctions.Add(function);
        return this;
    }

    public virtual MecanimState Finally(Action exitFunction)
    {
        exitActions += exitFunction;
        return this;
    }

    public virtual MecanimState Finally(Func<System.Collections.IEnumerator> exitFunction)
    {
        exitFunctions.Add(exitFunction);
        return this;
    }

    public virtual MecanimState FunctionWithStateInfo(string functionName, int layer, Action<AnimatorStateInfo> action)
    {
        // Replaces any earlier function of the same name. The state info is read when the named
        // function runs, not when it is registered.
        otherFunctions[functionName] = () => { action(animator.GetCurrentAnimatorStateInfo(layer)); };
        return this;
    }

    public virtual MecanimState FunctionWithStateInfo(string functionName, Action<AnimatorStateInfo> action)
    {
        // myLayer is read each time the function runs, not when it is registered.
        otherFunctions[functionName] = () => { action(animator.GetCurrentAnimatorStateInfo(myLayer)); };
        return this;
    }

    public virtual MecanimState FunctionWithParameters<T>(string functionName, Action<T> action)
    {
        // Keyed first by T and then by name, so one name can hold a separate handler for each
        // parameter type.
        otherParameterFunctions[typeof(T)][functionName] = action;
        return this;
    }

    public virtual MecanimState Function(string functionName, Action action)
    {
        otherFunctions[functionName] = action;
        return this;
    }

    /// <summary>
    /// function is called again each time the named entry runs, so every run starts a coroutine on
    /// a new enumerator.
    /// </summary>
    public virtual MecanimState RegisterCoroutine(string functionName, Func<System.Collections.IEnumerator> function)
    {
        otherFunctions[functionName] = () => { StateMachineExtensions.StartCoroutine(function()); };
        return this;
    }

    public virtual void Unregister(string functionName)
    {
        otherFunctions.Remove(functionName);
    }

    /// <summary>
    /// Measures unscaled time through Time.realtimeSinceStartup, so unlike Delay it ignores
    /// Time.timeScale. Elapsed time is checked before it is added, so action runs once, on the
    /// first update after the total reaches time.
    /// </summary>
    public virtual MecanimState RealtimeDelay(float time, Action action)
    {
        startActions += () =>
        {
            var t = 0f;
            var done = false;
            var realTime = Time.realtimeSinceStartup;
            tempUpdateFunctions += () =>
            {
                if (done)
                    return;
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

    /// <summary>
    /// Adds Time.deltaTime on each update. Because the check comes before the add, Delay(0.5) with
    /// 0.25 s frames sees t = 0, 0.25, 0.5 and fires on the third update, and Delay(0) fires on the
    /// first.
    /// </summary>
    public virtual MecanimState Delay(float time, Action action)
    {
        startActions += () =>
        {
            var t = 0f;
            var done = false;
            tempUpdateFunctions += () =>
            {
                if (done)
                    return;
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

    public virtual MecanimState Update(Action updateFunction)
    {
        updateFunctions += updateFunction;
        return this;
    }

    /// <summary>
    /// The predicate is checked on every animator tick, and action runs on each tick where it
    /// holds, not just the first.
    /// </summary>
    public virtual MecanimState When(Func<bool> predicate, Action action)
    {
        tickFunctions += () =>
        {
            if (predicate())
            {
                action();
            }
        };
        return this;
    }

    public virtual MecanimState Start(Action function)
    {
        startActions += function;
        return this;
    }

    /// <summary>
    /// Returns a new instance on every access, as the start of a fluent chain.
    /// </summary>
    public static new MecanimState New
    {
        get { return new MecanimState(); }
    }

    /// <summary>
    /// Clearing happens before the base call, so if that call runs the start actions, the gated
    /// handlers from an earlier entry are dropped instead of firing alongside the new ones.
    /// </summary>
    internal override void DoStartActions()
    {
        // need to re-apply of these in case there was a changestate in the previous state
        tempTickFunctions = () => { };
        base.DoStartActions();
    }

    /// <summary>
    /// Arguments that are not an Action become null through as, and subtracting null from an event
    /// leaves it as it was. A matching Action is taken off the tick events, the general transition
    /// events and every per-state transition list.
    /// </summary>
    public override StateDefinition Remove(object removeObject)
    {
        base.Remove(removeObject);
        tickFunctions -= removeObject as Action;
        transitionInFunctions -= removeObject as Action;
        transitionOutFunctions -= removeObject as Action;
        foreach (var t in transitionIn)
        {
            t.Value.Remove(removeObject as Action);
        }
        foreach (var t in transitionOut)
        {
            t.Value.Remove(removeObject as Action);
        }
        return this;
    }

    /// <summary>
    /// Keyed by event name, and for transitions by an Animator state hash made with
    /// Animator.StringToHash in TransitionInFrom and TransitionOutTo.
    /// </summary>
    internal Index<string, List<Action>> eventFunctions = new Index<string, List<Action>>();
    internal Index<int, List<Action>> transitionOut = new Index<int, List<Action>>();
    internal Index<int, List<Action>> transitionIn = new Index<int, List<Action>>();
    /// <summary>
    /// Each event starts with an empty lambda, so invoking it never meets a null delegate even when
    /// nothing has subscribed.
    /// </summary>
    internal event Action tickFunctions = () => {};
    internal event Action tempTickFunctions = () => {};
    internal event Action transitionInFunctions = () => { };
    internal event Action transitionOutFunctions = () => { };
    /// <summary>
    /// Lasting handlers run before the per-entry ones added by the gated builders.
    /// </summary>
    internal void DoTick()
    {
        tickFunctions();
        tempTickFunctions();
    }

    /// <summary>
    /// stateFrom must be a hash in the form TransitionInFrom stores. General handlers run before
    /// the handlers for that state.
    /// </summary>
    internal void DoTransitionIn(int stateFrom)
    {
        transitionInFunctions();
        foreach (var action in transitionIn[stateFrom])
        {
            action();
        }
    }
    internal void DoTransitionOut(int stateTo)
    {
        transitionOutFunctions();
        foreach (var action in transitionOut[stateTo])
        {
            action();
        }
    }

    public virtual MecanimState TransitionIn(Action action)
    {
        transitionInFunctions += action;
        return this;
    }

    /// <summary>
    /// Only the last two dot-separated segments are hashed, so "Base Layer.Sub.Run" registers under
    /// the hash of "Sub.Run", and a name with no dot throws.
    /// </summary>
    public virtual MecanimState TransitionInFrom(string stateName, Action action)
    {
        var split = stateName.Split('.');
        if (split.Length < 2)
            throw new Exception("Specify a full state name including the layer or sub state");
        var hash = Animator.StringToHash(split[split.Length-2]+"."+split[split.Length-1]);
        transitionIn[hash].Add(action);
        return this;
    }

    /// <summary>
    /// Hashes the last two segments exactly as TransitionInFrom does, so a given state name keys
    /// both directions alike.
    /// </summary>
    public virtual MecanimState TransitionOutTo(string stateName, Action action)
    {
        var split = stateName.Split('.');
        if (split.Length < 2)
            throw new Exception("Specify a full state name including the layer or sub state");
        var hash = Animator.StringToHash(split[split.Length-2] + "."+split[split.Length - 1]);
        transitionOut[hash].Add(action);
        return this;
    }

    public virtual MecanimState TransitionOut(Action action)
    {
        transitionOutFunctions += action;
        return this;
    }

    /// <summary>
    /// Adds action straight to tickFunctions, so it runs on every DoTick until it is removed.
    /// </summary>
    public virtual MecanimState AnimatorUpdate(Action action)
    {
        tickFunctions += action;
        return this;
    }
}
