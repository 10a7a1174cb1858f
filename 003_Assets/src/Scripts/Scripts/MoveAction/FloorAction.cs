using UnityEngine;

// an area laid on the ground that hits what stands in it
public class FloorAction : ActionBase
{
	public override void Init(MoveController creator, MoveController target, SecureSDataAction action_data)
	{
		base.Init(creator, target, action_data);

		transform.position = Util.GetGroundContact(transform.position);
	}
}
