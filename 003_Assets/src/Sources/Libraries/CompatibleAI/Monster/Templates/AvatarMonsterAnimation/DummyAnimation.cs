/*
 * Character animation whose Reset only calls SetDummyObjects, without base Reset.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class DummyAnimation : CharacterAnimation
{
    public DummyAnimation ()
    {
    }

	public override void Reset ()
	{
		SetDummyObjects();
	}	
}
