/*
 * Base component that finds an Animator and sibling MecanimStates and MecanimEvents on Awake, then
 * forwards commands to a state machine and named calls to the states component.
 */
using UnityEngine;

public class MecanimBehaviour : MonoBehaviour
{

    /// <summary>
    /// Subclasses that override Awake should call this base version so states and events get set.
    /// </summary>
    protected virtual void Awake()
    {
        this.animator = this.GetComponentInChildren<Animator>();
        this.states = this.GetComponent<MecanimStates>();
        this.events = GetComponent<MecanimEvents>();
    }

    public Animator animator { get; private set; }

    public void IssueCommand(string command)
    {
        this.machine.IssueCommand(command);
    }

    protected void Call(string functionName)
    {
        this.states.Call(functionName);
    }

    protected void Call<T>(string functionName, T parameter)
    {
        this.states.Call<T>(functionName, parameter);
    }

    /// <summary>
    /// Read from StateDefinition rather than per object unless a subclass overrides it, so
    /// IssueCommand goes there.
    /// </summary>
    public virtual Machine machine
    {
        get
        {
            return StateDefinition.machine;
        }
    }

    public MecanimStates states { get; private set; }

    public MecanimEvents events { get; private set; }
}
