/*
 * Launches a projectile on a physics arc. It faces the creator's direction and pitches up by Angle
 * degrees. A trajectory helper then gives its starting velocity, aimed at the ground point under
 * the target or under a spot Distance ahead.
 */
using UnityEngine;

public class ThrowAction : MoveAction
{
    private TrajectoryHelper trajectoryHelper;

    public override void Init(MoveController creator, MoveController target, SecureSDataAction action_data)
	{
        base.Init(creator, target, action_data);

		trajectoryHelper = gameObject.AddComponent<TrajectoryHelper>();
		if (trajectoryHelper != null)
		{
			transform.forward = creator.transform.forward;

			Vector3 dest = Vector3.zero;
			if (action_data.Aim > 0 && target != null)
			{
				dest = target.GetCenter();
			}
			else
			{
				dest = transform.position + transform.forward * (float)action_data.Distance;
			}

			// 360 minus Angle on the x axis tilts the nose up; Angle 30 gives 330.
			transform.rotation *= Quaternion.Euler(new Vector3(360 - (int)actionData.Angle, 0, 0));

			Vector3 delta = trajectoryHelper.GetVelocityWithAngleAndTarget(transform, Util.GetGroundContact(dest), (int)actionData.Angle);

			// Non-kinematic with unit mass, so the physics engine moves it from the given
			// velocity.
			if (rigidbody != null)
			{
				rigidbody.mass = 1.0f;
				rigidbody.isKinematic = false;
				rigidbody.velocity = delta;
			}
		}
	}
}
