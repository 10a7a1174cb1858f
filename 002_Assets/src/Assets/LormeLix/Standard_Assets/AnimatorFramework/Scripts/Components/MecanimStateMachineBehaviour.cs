/*
 * Gives this Animator-bearing object its own state machine, handing it coroutine and animator
 * access, and lets the current state queue cleanup work that runs as coroutines on exit.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MecanimStateMachineBehaviour : MecanimBehaviour
{
    Machine defaultMachine;

    protected void Awake()
    {
        base.Awake();

        defaultMachine = new Machine(transform);
        // The machine has no coroutine runner of its own, so it borrows this component's.
        defaultMachine.StartCoroutine = x => StartCoroutine(x);
        defaultMachine.GetAnimator = () => animator;
    }

    protected void OnDestroy()
    {
        defaultMachine.Dispose();
    }

    public static void After(float time, Action action)
    {
        // Runs the action on the main thread after the delay, and any exception it throws is
        // swallowed.
        Loom.QueueOnMainThread(() =>
        {
            try
            {
                action();
            }
            catch {}
        }, time);
    }

    public void ToCleanupDo(Action action)
    {
        // The plain action is wrapped so every exit function is a coroutine.
        state.exitFunctions.Add(()=>RunAction(action));
	}

    public void ToCleanupDo(Func<System.Collections.IEnumerator> action)
    {
        state.exitFunctions.Add(action);
    }

    static System.Collections.IEnumerator RunAction(Action updateFunction) 
	{
		while (true) {
			// Runs the action once, since the yield break ends the loop on its first pass.
			updateFunction();
			yield break;
		}
	}

    public override Machine machine
    {
        get { return defaultMachine; }
    }

    public StateDefinition state
    {
		get {
			return defaultMachine.state;
		}
		set {
			defaultMachine.state = value;
		}
	}
}
