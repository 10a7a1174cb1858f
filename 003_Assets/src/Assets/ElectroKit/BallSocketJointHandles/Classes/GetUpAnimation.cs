using UnityEngine;

[System.Serializable]
public class GetUpAnimation
{
	/// <summary>
	/// How the pelvis of the animated character will be positioned when it is aligned with the JunkyardBody root.
	/// </summary>
	public enum RootLocation
	{
		Feet, // JunkyardBody skeleton is forced to animate with feet at the same location as the animated character
		Pelvis
	}
	
	public string name;
	public AnimationClip clip;
	public RootLocation rootStartLocation;
	public float energyLevel = 1;
}
