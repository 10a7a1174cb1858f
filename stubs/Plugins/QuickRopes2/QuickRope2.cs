// Stand-in for QuickRopes 2: written from the project's callers; the rope keeps its settings and gives both ends a rigidbody.
using UnityEngine;

public enum RopeAttachmentJointType
{
	Fixed,
}

public class QuickRope2Prefab : MonoBehaviour
{
	public GameObject prefab;
	public float jointScale = 1f;
}

public class QuickRope2 : MonoBehaviour
{
	public GameObject ropeEnd;
	public float jointSpacing = 1f;
	public bool enablePhysics;
	public float mass = 1f;

	public void ApplyRopeSettings()
	{
		if(!enablePhysics)
			return;

		AddBody(gameObject);
		if(ropeEnd != null)
			AddBody(ropeEnd);
	}

	private void AddBody(GameObject go)
	{
		Rigidbody body = go.GetComponent<Rigidbody>();
		if(body == null)
			body = go.AddComponent<Rigidbody>();
		body.mass = mass;
	}
}
