/*
 * Boss HP bar with a name label and a last-hit damage label. InitGauge must set controller first.
 * Each UpdateGauge call refreshes the bar; when a damage affect is given, it also shows the
 * floored physical damage, yellow for critical hits. The label hides duration seconds after the
 * last hit, and once HP reaches zero PlayerHUD is asked to remove the gauge.
 */
using UnityEngine;

public class BossGauge : MonoBehaviour
{
	public dfProgressBar gauge;

	public dfLabel boss_name;

	public dfLabel damage;

	protected MonsterController controller;

	public float duration = 3f;

	public void InitGauge(MonsterController _controller)
	{
		controller = _controller;
		boss_name.Text = Util.LocalizedNameString(controller.MonsterIndex.ToString());
	}

	public void UpdateGauge(Affect_Damage affect)
	{
		gauge.Value = controller.HP.NormalizedHP;
		if (affect != null)
		{
			int num = Mathf.FloorToInt(affect.GetPhysicalDamage());
			damage.IsVisible = true;
			damage.Text = num.ToString();
			if (affect.IsCritical())
			{
				damage.Color = Color.yellow;
			}
			else
			{
				damage.Color = Color.white;
			}
			// Cancels the pending hide, so every new hit restarts the full duration.
			CancelInvoke();
			if (gauge.Value > 0f)
			{
				Invoke("RemoveDamage", duration);
			}
			else
			{
				RemoveGauge();
			}
		}
	}

	private void RemoveDamage()
	{
		damage.IsVisible = false;
	}

	private void RemoveGauge()
	{
		PlayerHUD.Instance.RemoveHP(controller);
	}
}
