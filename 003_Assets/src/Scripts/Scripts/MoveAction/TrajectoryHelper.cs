using UnityEngine;

public class TrajectoryHelper : MonoBehaviour
{
	public float gravity = 9.81f;

	// launch velocity that lands on target when thrown at angle (degrees) above the ground plane
	public Vector3 GetVelocityWithAngleAndTarget(Transform from, Vector3 target, int angle)
	{
		Vector3 delta = target - from.position;
		float height = delta.y;
		delta.y = 0.0f;
		float distance = delta.magnitude;
		float rad = Mathf.Clamp(angle, 1, 89) * Mathf.Deg2Rad;

		float cos = Mathf.Cos(rad);
		float denom = 2.0f * cos * cos * (distance * Mathf.Tan(rad) - height);
		float speed = denom > 0.0f ? Mathf.Sqrt(gravity * distance * distance / denom) : 0.0f;

		Vector3 dir = distance > 0.0f ? delta / distance : from.forward;
		return (dir * cos + Vector3.up * Mathf.Sin(rad)) * speed;
	}
}
