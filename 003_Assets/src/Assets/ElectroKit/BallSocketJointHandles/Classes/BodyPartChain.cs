using UnityEngine;
using System; // Used in the BodyPartChain constructor.

[Serializable]
public class BodyPartChain
{	
	/// <summary>
	/// Root is at [0]
	/// </summary>
	public BodyPart[] parts;

	/// <summary>
	/// For the endmost chain parts, a terminal joint must exist so values can be computed.
	/// </summary>
	public BodyPart terminalJoint;
	
	public AngularLimitDistribution angularLimitDistribution;
	
	public BodyPartChain()
	{}

	public BodyPartChain(BodyPart[] parts, BodyPart terminalJoint, AngularLimitDistribution angularLimitDistribution)
	{
		if(parts == null)
			throw new ArgumentNullException("parts");

		if(parts.Length == 0)
			throw new ArgumentOutOfRangeException("parts", "Joint chain must contain one or more BodyPart");

		foreach(BodyPart part in parts)
			if(part == null)
				throw new ArgumentNullException("parts");

		if(terminalJoint == null)
			throw new ArgumentNullException("terminalJoint");

		if(angularLimitDistribution == null || angularLimitDistribution.curve == null)
			throw new ArgumentNullException("angularLimitDistribution");

		this.parts = parts;
		this.terminalJoint = terminalJoint;
		this.angularLimitDistribution = angularLimitDistribution;
	}
	
	public BodyPart lastPart
	{
		get
		{
			return parts[parts.Length - 1];
		}
	}

	public float length
	{
		get
		{
			float totalLength = 0;
			
			for(int i = 1; i < parts.Length; i++)
			{
				totalLength += (parts[i].bone.position - parts[i - 1].bone.position).magnitude;
			}
			
			if(terminalJoint != null)
				totalLength += (terminalJoint.bone.position - parts[parts.Length - 1].bone.position).magnitude;
			
			return totalLength;
		}
	}

	/// <summary>
	/// Returns the number of parts in the chain, excluding the terminal joint.
	/// </summary>
	public int Count
	{
		get
		{
			return parts != null ? parts.Length : 0;
		}
	}

	/// <summary>
	/// Returns true if the joint chain has a solveable structure.
	/// </summary>
	public bool isValid
	{
		get
		{
			if(Count == 0 || terminalJoint == null)
				return false;

			foreach(var part in parts)
				if(part == null)
					return false;

			return true;
		}
	}

	public static BodyPartChain GetDefaultSpineChain()
	{
		var chain = new BodyPartChain();

		chain.parts = new BodyPart[1];

		chain.terminalJoint = null;
		
		return chain;
	}

	public static BodyPartChain GetDefaultNeckChain()
	{
		var chain = new BodyPartChain();

		chain.parts = new BodyPart[0];
		
		chain.terminalJoint = null;
		
		return chain;
	}
	
	/// <summary>
	/// Returns an array of parameters which can be scaled through the animation curve.
	/// </summary>
	public float[] GetChainParameterValues(float parameterOffset)
	{
		var values = new float[parts.Length];
		var invLength = 1f / length;
		var curDelta = 0f;
		
		for (int i = 0; i < parts.Length; i++)
		{
			float deltaParameter = 0;
			
			if(i < parts.Length - 1)
			{
				deltaParameter = (parts[i + 1].bone.position - parts[i].bone.position).magnitude * invLength * parameterOffset;
			}
			else
			{
				deltaParameter = parameterOffset * (1f - curDelta);
			}
			
			curDelta += deltaParameter;
			
			values[i] = curDelta;
		}
		
		return values;
	}

	/// <summary>
	/// Apply the angular limits as defined in Joint Chain to all Body Parts in the Join Chain. Specifically the xMin, xMax, yMax, and zMax parameters.
	/// </summary>
	public void ApplyAngularLimitsToJointChain()
	{
		var curveValues = GetChainParameterValues(1);
		
		if(curveValues.Length == 0)
			return;

		var prevValue = curveValues[0];
		
		for (int i = 0; i < parts.Length; i++)
		{
			if(parts[i] == null)
				continue;
			
			if(i > 0)
				prevValue = curveValues[i] - curveValues[i - 1];

			angularLimitDistribution.Evaluate(prevValue, out parts[i].xMin, out parts[i].xMax, out parts[i].yMax, out parts[i].zMax);
		}
	}
	
	/// <summary>
	/// Distribute mass between the Body Parts in this Joint Chain.
	/// </summary>
	public void DistributeMassToChainParts(float mass)
	{
		for(int i = 0; i < Count; i++)
		{
			float deltaMass;
			
			if(i == Count - 1)
			{
				var dif = terminalJoint.bone.position - parts[i].bone.position;
				
				deltaMass = dif.magnitude;
			}
			else
			{
				deltaMass = (parts[i + 1].bone.position - parts[i].bone.position).magnitude;
			}
			
			deltaMass /= length;
			
			parts[i].mass += deltaMass * mass;
		}
	}

	[Obsolete("Specify resistance and max force on body parts themselves.")]
	public void EnableRagdoll(float resistance = 15, float maxForce = 85, EnableRagdollMode ragdollMode = EnableRagdollMode.Duplicate)
	{
		parts[0].EnableRagdoll(resistance, maxForce, ragdollMode);
	}

	public void EnableRagdoll(EnableRagdollMode ragdollMode = EnableRagdollMode.Duplicate)
	{
		parts[0].EnableRagdoll(ragdollMode);
	}
}
