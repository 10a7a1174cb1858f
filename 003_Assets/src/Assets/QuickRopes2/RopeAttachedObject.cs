/*
 * Serializable record linking a GameObject to a rope joint, with a hinge axis that defaults to
 * forward.
 */
using System;
using UnityEngine;

[Serializable]
public class RopeAttachedObject
{
	public GameObject go;

	public RopeAttachmentJointType jointType;

	public int jointIndex;

	public Joint jointRef;

	public Vector3 hingeAxis = Vector3.forward;
}
