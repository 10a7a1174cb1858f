using UnityEngine;

// dissolves a dead or broken object, then tells its controller (EndDecay)
public class Decay : Dissolve
{
	Transform root;

	public void Init(Transform root)
	{
		Restore();
		this.root = root;
	}

	public void Play()
	{
		Begin(root != null ? root : transform);
	}

	protected override void OnDissolved()
	{
		SendMessage("EndDecay", SendMessageOptions.DontRequireReceiver);
	}

	public void End()
	{
		amount = -1.0f;
	}
}
