using UnityEngine;

public class Projectile : Dummy
{
	#region Functions
	public Projectile()
		: base()
	{

	}
	
	public override void Init(MoveController owner)
	{
		base.Init(owner);

		// layer 추가
		gameObject.layer = LayerMask.NameToLayer("projectile");

		// collider를 Trigger로 설정
		if (collider != null)
			collider.isTrigger = true;
	}

	public void On()
	{
		if (collider.enabled)
			return;

		// Collider On
		collider.enabled = true;

		// NOTICE: 몬스터가 설치한 폭약과 부딪칠 경우, Collider에서 OnTriggerEnter이 호출되는 문제를 해결하기 위함
		// WorkAround: 폭약에 Rigidbody 추가
		Rigidbody rigid = gameObject.AddComponent<Rigidbody>() as Rigidbody;
		if (rigid != null)
		{
			rigid.mass = 1.0f;
			rigid.isKinematic = true;
			rigid.interpolation = RigidbodyInterpolation.None;
		}
	}

	public void Off()
	{
		if (collider.enabled == false)
			return;

		collider.enabled = false;
	}
	#endregion	// Functions
}
