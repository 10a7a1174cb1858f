/*
 * Fires a projectile in a straight line at constant speed using iTween. It aims at the target's
 * centre, or at a point Distance ahead when not aiming or without a target, and iTween calls
 * OnArrive when it gets there.
 */
using UnityEngine;
using System.Collections;

public class ShotAction : MoveAction
{
    public override void  Init(MoveController creator, MoveController target, SecureSDataAction action_data)
	{
		base.Init(creator, target, action_data);

		Vector3 start = transform.position;

		Bounds bounds = collider.bounds;
		// A downward ray half the collider height plus 0.1 long looks for ground. On a hit, the
		// start is raised to that height above it, so a 1-unit-tall collider over ground at y 0
		// starts at y 0.6.
		float height = (bounds.size.y + 0.2f) * 0.5f;
		int layerMask = 1 << LayerMask.NameToLayer("ground");
        RaycastHit hit;
        if (Physics.Raycast(start, -Vector2.up, out hit, height, layerMask))
		{
			start.y = hit.point.y + height;
		}

		transform.position = start;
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

        Hashtable args = new Hashtable();
        args.Add("position", dest);
        args.Add("speed", (float)action_data.Speed);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("oncomplete", "OnArrive");
        iTween.MoveTo(gameObject, args);

		// Kinematic, so the rigidbody does not fight the tween.
		if (rigidbody != null)
		{
			rigidbody.isKinematic = true;
		}
	}
}
