using UnityEngine;

// a projectile action (shot, throw, homming): flies until it hits or arrives
public class MoveAction : ActionBase
{
	public float maxLifeTime = 10.0f;

	private float lifeTime;

	public override void Init(MoveController creator, MoveController target, SecureSDataAction action_data)
	{
		base.Init(creator, target, action_data);
		lifeTime = 0.0f;
	}

	void LateUpdate()
	{
		lifeTime += Time.deltaTime;
		if (lifeTime >= maxLifeTime)
			OnArrive();
	}

	protected override void OnHit(MoveController victim)
	{
		OnArrive();
	}

	public void OnArrive()
	{
		End();
	}
}
