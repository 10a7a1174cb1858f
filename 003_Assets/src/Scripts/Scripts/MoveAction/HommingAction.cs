/*
 * Moves a projectile on the horizontal plane and turns its heading toward a target every fixed
 * step. When it has travelled actionData.Distance, it calls OnArrive. Without a target, it flies
 * straight along its facing.
 */
using UnityEngine;

public class HommingAction : MoveAction
{
    private MoveController targetController;
    private float mileage;
    private Vector3 curDir = Vector3.zero;

    public override void Init(MoveController creator, MoveController target, SecureSDataAction action_data)
    {
        base.Init(creator, target, action_data);

        transform.forward = creator.transform.forward;
        targetController = target;

        Vector3 start = transform.position;
        Vector3 dest = Vector3.zero;
        if (targetController != null)
        {
            dest = targetController.transform.position;
        }
        else
        {
            dest = transform.position + transform.forward * (float)action_data.Distance;
        }

        // The initial heading is flattened onto the ground plane and normalised.
        curDir = dest - start;
        curDir.y = 0;
        curDir.Normalize();

        mileage = 0;

        // Kinematic, so physics does not push it while its position is set directly.
        if (rigidbody != null)
        {
            rigidbody.isKinematic = true;
        }
    }

    void FixedUpdate()
    {
        Vector3 start = transform.position;
        Vector3 dest = Vector3.zero;
        if (targetController != null)
        {
            dest = targetController.GetCenter();
        }
        else
        {
            dest = transform.position + transform.forward * (float)actionData.Distance;
        }

        Vector3 nextDir = dest - start;
        nextDir.y = 0;
        nextDir.Normalize();

        // The sum is divided by Angle, so a larger Angle turns more slowly. With Angle 10, heading
        // (1,0,0) and target direction (0,0,1), the heading becomes (1.1,0,0.1), about 5 degrees
        // of turn in one step.
        curDir += (curDir + nextDir) / (int)actionData.Angle;
        curDir.y = 0;
        curDir.Normalize();

        Vector3 delta = curDir * Time.fixedDeltaTime * (float)actionData.Speed;
        mileage += delta.magnitude;
        transform.position = start + delta;
        transform.forward = delta;

        // Range is measured along the path, so a curving shot still stops after Distance units.
        if (mileage >= (float)actionData.Distance)
        {
            OnArrive();
        }
    }
}
