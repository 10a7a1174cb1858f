// Stand-in for Adam Mechtley's ragdoll tools (Biped, JointHelpers, CollisionBroadcaster, enums): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

public enum MimicPropagationMode
{
	Self,
	Hierarchy,
}

public enum MimicTransformationMode
{
	LocalRotation,
	WorldPositionAndRotation,
}

public enum MouseState
{
	None,
	LeftButtonDown,
	LeftButtonHeld,
	RightButtonDown,
	RightButtonHeld,
}

public class Biped : MonoBehaviour
{
	public BodyPart pelvis;
	public List<BodyPart> spine = new List<BodyPart>();
	public List<BodyPart> neck = new List<BodyPart>();
	public BodyPart leftCollar;
	public BodyPart rightCollar;
	public BodyPart leftToe;
	public BodyPart rightToe;

	public Animator animator { get { return GetComponent<Animator>(); } }

	public BodyPart[] allParts { get { return GetComponentsInChildren<BodyPart>(); } }

	public bool satisfiesMinimumDefinition { get { return pelvis != null && spine.Count > 0; } }

	public bool isRagdoll { get { return pelvis != null && pelvis.ragdoll != null; } }

	public GameObject ragdoll { get { return isRagdoll ? gameObject : null; } }

	public void EnableRagdoll()
	{
		if(pelvis != null)
			pelvis.EnableRagdoll();
	}
}

public static class JointHelpers
{
	public static void SetJointTargetRotationUsingLocalRotation(ConfigurableJoint joint, Quaternion startLocalRotation, Quaternion jointFrame, Quaternion targetLocalRotation)
	{
		joint.targetRotation = Quaternion.Inverse(jointFrame) * Quaternion.Inverse(targetLocalRotation) * startLocalRotation * jointFrame;
	}
}

public class CollisionBroadcaster : MonoBehaviour
{
	public GameObject target;

	void OnCollisionEnter(Collision collision) { Send("OnCollisionEnter", collision); }
	void OnCollisionStay(Collision collision) { Send("OnCollisionStay", collision); }
	void OnCollisionExit(Collision collision) { Send("OnCollisionExit", collision); }

	private void Send(string message, Collision collision)
	{
		if(target != null)
			target.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
	}
}
