/*
 * Stores a rotation's right, up and forward axes, with left, down and back read and written as
 * their negations; both factory methods build it from one rotation.
 */
using UnityEngine;

public struct AxisTripod
{
	public Vector3 right;
	public Vector3 up;
	public Vector3 forward;
	
	public Vector3 left
	{
		get
		{
			return -right;
		}
		set
		{
			right = -value;
		}
	}
	
	public Vector3 down
	{
		get
		{
			return -up;
		}
		set
		{
			up = -value;
		}
	}
	
	public Vector3 back
	{
		get
		{
			return -forward;
		}
		set
		{
			forward = -value;
		}
	}
	
	public static AxisTripod FromForwardAndUpVectors(Vector3 forward, Vector3 up)
	{
		AxisTripod _tripod = new AxisTripod();
		
		// Rotating the unit axes by one quaternion keeps them perpendicular and unit length, even
		// when the given up is not perpendicular to forward.
		Quaternion _quat = Quaternion.LookRotation(forward, up);
		
		_tripod.forward = _quat * Vector3.forward;
		_tripod.up = _quat * Vector3.up;
		_tripod.right = _quat * Vector3.right;
		
		return _tripod;
	}

	public static AxisTripod FromQuaternion(Quaternion quat)
	{
		return FromForwardAndUpVectors(quat * Vector3.forward, quat * Vector3.up);
	}
}
