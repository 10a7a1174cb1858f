// Stand-in for Adam Mechtley's ragdoll tools (BodyPart): written from the project's callers; the ragdoll is made in place on the bones.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum EnableRagdollMode
{
	Duplicate,
}

public enum RemoveRagdollMode
{
	RemoveCollidersAndRigidbodies,
}

[Serializable]
public class AngularLimitDistribution
{
	public AnimationCurve curve;

	public void Evaluate(float parameter, out float xMin, out float xMax, out float yMax, out float zMax)
	{
		float limit = curve.Evaluate(parameter);
		xMin = -limit;
		xMax = limit;
		yMax = limit;
		zMax = limit;
	}
}

public class BodyPart : MonoBehaviour
{
	public float mass = 1f;
	public float xMin = -45f;
	public float xMax = 45f;
	public float yMax = 45f;
	public float zMax = 45f;
	public Quaternion jointFrameOffset = Quaternion.identity;

	public Quaternion initialRotation { get; private set; }
	public Collider generatedCollider { get; private set; }
	public GameObject ragdoll { get; private set; }

	private Vector3 positionSnapshot;
	private Quaternion rotationSnapshot;

	public Transform bone { get { return transform; } }
	public ConfigurableJoint joint { get { return GetComponent<ConfigurableJoint>(); } }

	// the project's mimic add-on component on this part (MimicBodyPart, held in the game's assembly)
	public dynamic mimic { get { return GetComponent("MimicBodyPart"); } }

	void Awake()
	{
		initialRotation = transform.localRotation;
		positionSnapshot = transform.localPosition;
		rotationSnapshot = transform.localRotation;
	}

	private List<BodyPart> Hierarchy()
	{
		return new List<BodyPart>(GetComponentsInChildren<BodyPart>());
	}

	[Obsolete("Specify resistance and max force on body parts themselves.")]
	public void EnableRagdoll(float resistance, float maxForce, EnableRagdollMode ragdollMode = EnableRagdollMode.Duplicate)
	{
		EnableRagdoll(ragdollMode);
	}

	public void EnableRagdoll(EnableRagdollMode ragdollMode = EnableRagdollMode.Duplicate)
	{
		foreach(BodyPart part in Hierarchy())
		{
			Rigidbody body = part.GetComponent<Rigidbody>();
			if(body == null)
				body = part.gameObject.AddComponent<Rigidbody>();
			body.mass = part.mass;
			body.isKinematic = false;
			if(part.generatedCollider == null)
				part.generatedCollider = part.gameObject.AddComponent<SphereCollider>();
			part.ragdoll = part.gameObject;
		}
	}

	public void DisableRagdoll(RemoveRagdollMode removeMode)
	{
		foreach(BodyPart part in Hierarchy())
		{
			if(part.ragdoll == null)
				continue;
			Destroy(part.GetComponent<Rigidbody>());
			Destroy(part.generatedCollider);
			part.generatedCollider = null;
			part.ragdoll = null;
		}
	}

	public void ResetToPositionSnapshot()
	{
		foreach(BodyPart part in Hierarchy())
			part.transform.localPosition = part.positionSnapshot;
	}

	public void ResetToRotationSnapshot()
	{
		foreach(BodyPart part in Hierarchy())
			part.transform.localRotation = part.rotationSnapshot;
	}
}
