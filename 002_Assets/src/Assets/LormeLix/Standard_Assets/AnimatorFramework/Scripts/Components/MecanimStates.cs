using System;
using System.Collections.Generic;
using Ixion.LinqLite;
using RadicalFramework;
using UnityEngine;


/// <summary>
/// An extension that combines the machine model with the Mecanim Event layer.
/// </summary>
[RequireComponent(typeof(MecanimEvents))]
public class MecanimStates : MonoBehaviour 
{
	Index <int, MecanimState> definitions = new Index<int, MecanimState> ();
	MecanimEvents events;
	Machine machine;
	List<Machine<MecanimState>> layerMachines = new List<Machine<MecanimState>>();

    public static DefaultDictionary<int, string> stateLookup = new DefaultDictionary<int, string>();

    /// <summary>
    /// Returns "&lt;Untracked&gt;" for a null or empty entry, which covers hashes never named
    /// through the indexer.
    /// </summary>
    public static string GetStateName(int hash)
    {
        var ret = stateLookup[hash];
        return string.IsNullOrEmpty(ret) ? "<Untracked>" : ret;
    }

    public Animator animator
    {
        get;
        private set;
    }

	protected void Awake () 
	{
		events = GetComponent<MecanimEvents> ();
		animator = GetComponentInChildren<Animator> ();

		events.OnStateChanged += HandleStateChange;
		events.OnEvent += HandleOnEvent;
		events.OnAnimatorTick += HandleOnAnimatorTick;
		events.OnTransitionStarted += HandleTransition;

		// One machine, call buffer and pending count per Animator layer, all in layer index order.
		// The layer name map is what the string indexer uses to find a layer.
		for (int i = 0; i < animator.layerCount; i++)
		{
			layerMachines.Add(new Machine<MecanimState>(transform, StartCoroutine, ()=> animator));
			// Fixed buffer of 1000 slots per layer. List.CopyTo throws if more than 1000 calls are
			// queued in one tick.
			layerNextCalls.Add(new Action[1000]);
			layerNumberToCall.Add(0);
			layerNumbers[animator.GetLayerName(i)] = i;
		}
	}

    public void Call<T>(string functionName, T parameter)
    {
        foreach (var machine in layerMachines)
        {
            this.machine = machine;
            // State code reads the static StateDefinition.machine, so it must point at the layer
            // being called.
            StateDefinition.machine = this.machine;
            if (machine.state != null)
            {
                var fn = machine.state.GetAction<T>(functionName);
                if (fn != null) fn(parameter);
            }
        }
    }

    public void Call(string functionName)
    {
        foreach (var machine in layerMachines)
        {
            this.machine = machine;
            StateDefinition.machine = this.machine;
            if (machine.state != null)
            {
                var fn = machine.state[functionName];
                if (fn != null) fn();
            }
        }
    }



	/// <summary>
	/// Maps a parameter to a FloatDamping, bool, float or integer
	/// Only one parameter can be mapped to a single mecanim parameter
	/// </summary>
	/// <value>The mapping.</value>
	public string this[Func<FloatDamping> mapping]
	{
		get { return events[mapping];}
		set { events[mapping] = value;}
	}

	/// <summary>
	/// Maps a parameter to a FloatDamping, bool, float or integer
	/// Only one parameter can be mapped to a single mecanim parameter
	/// </summary>
	/// <value>The mapping.</value>
	public string this[Func<float> mapping]
	{
		get { return events[mapping];}
		set { events[mapping] = value;}
	}

	/// <summary>
	/// Maps a parameter to a FloatDamping, bool, float or integer
	/// Only one parameter can be mapped to a single mecanim parameter
	/// </summary>
	/// <value>The mapping.</value>
	public string this[Func<bool> mapping]
	{
		get { return events[mapping]; }
		set { events[mapping] = value; }
	}

	/// <summary>
	/// Maps a parameter to a FloatDamping, bool, float or integer
	/// Only one parameter can be mapped to a single mecanim parameter
	/// </summary>
	/// <value>The mapping.</value>
	public string this[Func<int> mapping]
	{
		get { return events[mapping]; }
		set { events[mapping] = value; }
	}

	/// <summary>
	/// Maps a parameter to a FloatDamping, bool, float or integer
	/// Only one parameter can be mapped to a single mecanim parameter
	/// </summary>
	/// <value>The mapping.</value>
	public string this[Func<Vector3> mapping]
	{
		get { return events[mapping]; }
		set { events[mapping] = value; }
	}

	void HandleOnAnimatorTick (MecanimEvents.AnimationPacket obj)
	{
		for (int i = 0, l = layerMachines.Count; i < l; i++) 
		{
			var machine = layerMachines[i];
			StateDefinition.machine = machine;
			if (machine.state != null) {
				// Calls queued on the previous tick run first, and only then is the buffer
				// overwritten. Anything those calls queue is picked up by the copy below and runs
				// on the next tick.
				var layerCalls = layerNextCalls[i];
				CallFunctions(layerCalls, layerNumberToCall[i]);
				machine.nextFunctions.CopyTo(layerCalls);
				layerNumberToCall[i] = machine.nextFunctions.Count;
				if (layerNumberToCall[i] > 0) machine.nextFunctions.Clear();
				machine.state.DoTick ();
			}
		}
	}

	void HandleOnEvent (MecanimEvents.Event obj)
	{
		for (int i = 0, l = layerMachines.Count; i < l; i++) 
		{
			var machine = layerMachines[i];
			StateDefinition.machine = machine;

			if (machine.state != null) {
				var fns = machine.state.eventFunctions[obj.name];
				CallFunctions(fns);
			}
		}
	}

	List<Action[]> layerNextCalls = new List<Action[]>();
	List<int> layerNumberToCall = new List<int>();

	internal void CallFunctions(Action[] actions, int count)
	{
		for (int i = 0; i < count; i++)
		{
			actions[i]();
		}
	}

	internal void CallFunctions(List<Action> fns)
	{
		for (int i = 0, xl = fns.Count; i < xl; i++) {
			fns[i]();
		}
	}

    void OnDestroy()
	{
		events.OnStateChanged -= HandleStateChange;
		events.OnEvent -= HandleOnEvent;
		events.OnAnimatorTick -= HandleOnAnimatorTick;
		events.OnTransitionStarted -= HandleTransition;
		foreach (var machine in layerMachines)
		{
			StateDefinition.machine = machine;
			machine.Dispose();
		}
	}

    Dictionary<string, int> layerNumbers = new Dictionary<string, int>();

	/// <summary>
	/// A name is "Layer.State" or "Layer.Sub.State". The lookup key is the hash of the last two
	/// segments, e.g. "Base.Sub.Idle" gives "Sub.Idle", and the layer is the first segment. A name
	/// without a period fails on the split index.
	/// </summary>
	public MecanimState this[params string[] names]
	{
		get 
		{
			MecanimState state = null;
			if (names.Length > 1)
			{
				// Several names yield a group, and each member gets its own layer.
				var ret = new MecanimGroup();
				foreach (var s in names)
				{
				    var split0 = s.Split('.');
				    var stateName = split0[split0.Length - 2] + "." + split0[split0.Length - 1];
				    var hash = Animator.StringToHash(stateName);
				    stateLookup[hash] = stateName;
                    state = definitions[hash];// all state names must be unique
					var layerName = split0[0];
					if (!layerNumbers.ContainsKey(layerName))
						throw new Exception("Could not find layer '"+layerName+"'");
					state.myLayer = layerNumbers[layerName];
					state.stateName = stateName;
                    ret.mecanims.Add(state);
				}
				return ret;
			}
		    var split = names[0].Split('.');
            var sname = split[split.Length - 2] + "." + split[split.Length - 1];
            var shash = Animator.StringToHash(sname);
		    stateLookup[shash] = sname;
            state = definitions[shash];// all state names must be unique
		    var l = split[0];
			if (!layerNumbers.ContainsKey(l))
				throw new Exception("Could not find layer '"+l+"'");
			state.myLayer = layerNumbers[l];
            return state;
		}
		set
		{
            if (!names.All(n => n.Contains(".")))
                throw new Exception("Name must contain the layer name, followed by a period and the state name");
		    // The layer comes from the first name only. Every name is stored under the hash of the
		    // whole string.
		    value.myLayer = layerNumbers[names[0].Split('.')[0]];
            foreach (var n in names)
            {
                definitions[Animator.StringToHash(n)] = value;
            }
		}
	}

	void HandleTransition (MecanimEvents.AnimationPacket packet)
	{
		var state = definitions [packet.currentState];
		// Kept as separate try blocks so a failing exit still lets the next state's entry run.
		try
		{
		    state.DoTransitionOut(packet.nextState);
		}
		catch (Exception ex)
        {
            Debug.LogException(ex);
		}
        try
        {
            state = definitions[packet.nextState];
            state.DoTransitionIn(packet.currentState);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

	void HandleStateChange (MecanimEvents.AnimationPacket packet)
	{
		// Layers beyond the enabled list count as enabled.
		if (packet.layer < events.layerEnabled.Count && !events.layerEnabled [packet.layer]) return;

		var state = definitions [packet.nextState];
		var machine = layerMachines[packet.layer];
		StateDefinition.machine = machine;
		// An unknown or null definition leaves the layer's current state unchanged.
		if (state != null) machine.state = state;
	}
}
