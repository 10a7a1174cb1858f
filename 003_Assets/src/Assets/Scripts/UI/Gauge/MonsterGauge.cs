/*
 * Floating HP bar that follows the monster's "HPGauge_Dummy" child on screen. Each update with a
 * damage affect sets the damage text and schedules the whole gauge for removal through PlayerHUD
 * duration seconds after the last hit. When HP reaches zero, the gauge is removed at once.
 */
using UnityEngine;

public class MonsterGauge : MonoBehaviour
{
	public dfFollowObject follow;

	public dfProgressBar gauge;

	public dfLabel damage;

	protected MonsterController controller;

	public float duration = 3f;

	private void Awake()
	{
		// Following stays off until InitGauge has an attach target.
		follow.enabled = false;
	}

	public void InitGauge(MonsterController _controller)
	{
		follow.enabled = false;
		controller = _controller;
		follow.mainCamera = Camera.main;
		Transform transform = Util.FindRecursively(_controller.transform, "HPGauge_Dummy");
		// A monster without the dummy child gets no gauge at all.
		if (transform == null)
		{
			RemoveGauge();
			return;
		}
		follow.attach = transform.gameObject;
		follow.offset = Vector3.zero;
		follow.enabled = true;
	}

	public void UpdateGauge(Affect_Damage affect)
	{
		gauge.Value = controller.HP.NormalizedHP;
		if (affect != null)
		{
			int num = Mathf.FloorToInt(affect.GetPhysicalDamage());
			damage.Text = num.ToString();
			if (affect.IsCritical())
			{
				damage.Color = Color.yellow;
			}
			else
			{
				damage.Color = Color.white;
			}
			CancelInvoke();
			if (gauge.Value > 0f)
			{
				Invoke("RemoveGauge", duration);
			}
			else
			{
				RemoveGauge();
			}
		}
	}

	private void RemoveGauge()
	{
		PlayerHUD.Instance.RemoveHP(controller);
	}

	private void OnDisable()
	{
		// Drops any pending removal while the gauge is inactive.
		CancelInvoke();
	}
}
