/*
 * Drives a state machine for a Unity object by running each state's code as coroutines through a
 * caller-supplied coroutine starter. Assigning state first fires and clears the machine's exit and
 * update handlers. It then runs the old state's exit actions and waits for all of its exit
 * coroutines before installing the new state. The new state's start actions run next, and each of
 * its state functions, plus a per-frame update loop, is started as a cancellable runner. Each
 * runner steps through nested enumerators itself and publishes the machine, state, timing and
 * cached components to static StateDefinition fields before every step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Machine<T> : Machine
    where T : StateDefinition
{
    public Machine(Transform transform) : base(transform)
    {
    }

    public Machine(Transform transform, Func<IEnumerator, Coroutine> startCoroutine, Func<Animator> getAnimator)
        : base(transform, startCoroutine, getAnimator)
    {
    }

    /// <summary>
    /// Typed view of the base state: the cast yields null when the current state is not a T, and
    /// the setter goes through the full base transition.
    /// </summary>
    public new T state
    {
        get
        {
            return base.state as T;
        }
        set
        {
            base.state = value;
        }


    }



}

public class Machine : IDisposable
{
    /// <summary>
    /// Every transition, exit coroutine and Run call is started through this delegate.
    /// </summary>
    internal Func<IEnumerator, Coroutine> StartCoroutine;
    internal Func<Animator> GetAnimator;

    private Animator cachedAnimator;
    private Rigidbody cachedRigidbody;
    private GameObject cachedGameObject;

    public Machine(Transform transform) : this(transform, null, null) { }

    public Machine(Transform transform, Func<IEnumerator, Coroutine> startCoroutine, Func<Animator> getAnimator)
    {
        this.transform = transform;
        this.StartCoroutine = startCoroutine;
        this.GetAnimator = getAnimator;
    }

    internal List<Action> nextFunctions = new List<Action>();

    public void Next(Action action)
    {
        nextFunctions.Add(action);
    }
    
    public Transform transform
    {
        get;
        private set;
    }

    public void Dispose()
    {
        this.StartCoroutine = null;
        this.GetAnimator = null;
    }


    /// <summary>
    /// Raises the named animator bool and queues its reset to false among the exit handlers, so the
    /// flag stays true only until the next state change.
    /// </summary>
    public void IssueCommand(string commandName)
    {
        var animator = GetAnimator != null ? GetAnimator() : this.transform.GetComponent<Animator>();

        exitFunctions += () => {
            animator.SetBool(commandName, false);
        };

        animator.SetBool(commandName, true);
    }

    StateDefinition _state = StateDefinition.nothing;

    public StateDefinition state
    {
        get
        {
            return this._state;
        }
        set
        {
            var nextState = value;
            
            // The new state is installed only after every exit coroutine of the old state has
            // finished.
            StartCoroutine(ProcessExitFunctions(() =>
            {
                this._state = nextState;
                // A runner reads its cancel flag only at the top of its loop, so old runners stop
                // at their next resumption rather than immediately.
                foreach (var previousLoop in this._runners)
                {
                    previousLoop.cancel = true;
                }
                this._runners.Clear();
                this._state.DoStartActions();
                for (int i = 0; i < this._state.stateFunctions.Count; i++)
                {
                    this._runners.Add(new EnumeratingRunner() { inner = this._state.stateFunctions[i]() });
                }

                this._runners.Add(new EnumeratingRunner() { inner = RunUpdateFunctions(this._state) });
                // Iterates over a copy because starting a coroutine runs it to its first yield at
                // once, and that step may call Run and add to _runners.
                foreach (var runner in this._runners.ToArray())
                {
                    StartCoroutine(this.RunEnumerator(runner));
                }
            }));

        }
    }

    /// <summary>
    /// Initialised to empty lambdas so they can be invoked without null checks;
    /// ProcessExitFunctions resets them the same way.
    /// </summary>
    public event Action exitFunctions = () => { };
    public event Action updateFunctions = () => { };

    public void Finally(Action action)
    {
        this.exitFunctions += action;
    }

    public void Update(Action action)
    {
        this.updateFunctions += action;
    }

    /// <summary>
    /// Loops once per frame for as long as its runner lives; exceptions are logged so one failing
    /// handler does not end the loop.
    /// </summary>
    IEnumerator RunUpdateFunctions(StateDefinition def)
    {
        while (true)
        {
            try
            {
                def.DoUpdateFunctions();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            try
            {
                this.updateFunctions();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            yield return null;
        }
    }

    private readonly List<EnumeratingRunner> _runners = new List<EnumeratingRunner>();

    private class EnumeratingRunner
    {
        public bool cancel = false;
        public IEnumerator inner;
    }

    /// <summary>
    /// Runners added here are cancelled at the next state change along with the state's own
    /// runners.
    /// </summary>
    public void Run(IEnumerator enumerator)
    {
        var eRunner = new EnumeratingRunner() { inner = enumerator };
        this._runners.Add(eRunner);
        StartCoroutine(RunEnumerator(eRunner));
    }

    public void Run(Action updateFunction)
    {
        var eRunner = new EnumeratingRunner() { inner = RunAction(updateFunction) };
        this._runners.Add(eRunner);
        StartCoroutine(RunEnumerator(eRunner));
    }

    IEnumerator ProcessExitFunctions(Action actionOnComplete)
    {
        // Counter is a class because iterators cannot take ref parameters, so each RunCoroutine
        // decrements this shared instance. With no exit coroutines the count is zero and the loop
        // below does not wait.
        var count = new Counter() { count = this._state.exitFunctions.Count };

        this.exitFunctions();
        this.exitFunctions = () => { };
        this.updateFunctions = () => { };

        this._state.DoExitActions();
        for (int i = 0; i < this._state.exitFunctions.Count; i++)
        {
            this.StartCoroutine(RunCoroutine(count, this._state.exitFunctions[i]));
        }

        while (count.count > 0)
        {
            yield return null;
        }

        actionOnComplete();
    }

    private class Counter
    {
        public int count;
    }

    IEnumerator RunCoroutine(Counter count, Func<IEnumerator> coroutine)
    {
        // Yielding the returned Coroutine waits until the exit coroutine finishes before the count
        // drops.
        yield return StartCoroutine(coroutine());
        count.count--;
    }

    IEnumerator RunEnumerator(EnumeratingRunner runner)
    {
        // Flattens nested enumerators. When a step yields another IEnumerator, that enumerator is
        // pushed and stepped at once in the same frame, and any other yielded value goes to Unity.
        // A finished or throwing enumerator is popped, and its parent resumes.
        var functionStack = new Stack<IEnumerator>();
        functionStack.Push(runner.inner);
        var lastTime = Time.realtimeSinceStartup;
        // The first step sees Time.deltaTime; later steps see the unscaled wall-clock time since
        // the previous resumption, e.g. 0.05 after a 50 ms wait even with timeScale at 0.
        float realDeltaTime = Time.deltaTime;
        while (!runner.cancel && functionStack.Count > 0)
        {
            StateDefinition.realDeltaTime = realDeltaTime;
            StateDefinition.current = this._state;
            StateDefinition.machine = this;

            // Unity's object truth test makes a destroyed cached component read as false, so it is
            // fetched again.
            StateDefinition.animator = this.cachedAnimator ? this.cachedAnimator : (this.cachedAnimator = this.GetAnimator != null ? this.GetAnimator() : this.transform.GetComponent<Animator>());
            StateDefinition.rigidbody = this.cachedRigidbody ? this.cachedRigidbody : (this.cachedRigidbody = this.transform.rigidbody);
            StateDefinition.transform = this.transform;
            StateDefinition.gameObject = this.cachedGameObject ? this.cachedGameObject : (this.cachedGameObject = this.transform.gameObject);
            var valid = false;
            try
            {
                valid = functionStack.Peek().MoveNext();
            }
            catch (Exception e)
            {
                valid = false;
                Debug.LogException(e);
            }
            if (!valid)
            {
                functionStack.Pop();
            }
            else
            {
                var i = functionStack.Peek().Current as IEnumerator;
                if (i != null)
                {
                    functionStack.Push(i);
                }
                else
                {
                    yield return functionStack.Peek().Current;
                    realDeltaTime = Time.realtimeSinceStartup - lastTime;
                    lastTime = Time.realtimeSinceStartup;
                }
            }
        }
    }

    /// <summary>
    /// Wraps a plain action as an endless per-frame enumerator that logs and survives exceptions.
    /// </summary>
    static IEnumerator RunAction(Action updateFunction)
    {
        while (true)
        {
            try
            {
                updateFunction();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            yield return null;
        }
    }
}
