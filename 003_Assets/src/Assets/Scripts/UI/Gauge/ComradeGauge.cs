/*
 * HP gauge for a named unit. The name is white for friends and dark red for others, and the
 * remaining HP is shown as a rounded percentage. Once HP reaches zero, the bar and text are left
 * unchanged and PlayerHUD is asked to remove the gauge.
 */
using UnityEngine;

public class ComradeGauge : MonoBehaviour
{
	public dfProgressBar gauge;

	public dfLabel name_label;

	public dfLabel remain_hp;

	protected MonsterController controller;

	public float duration = 3f;

	public void InitGauge(string name, MonsterController _controller)
	{
		controller = _controller;
		name_label.Text = name;
		if (controller.IsFriend)
		{
			name_label.Color = Color.white;
		}
		else
		{
			name_label.Color = new Color32(155, 45, 42, byte.MaxValue);
		}
		// Example: NormalizedHP 0.456 becomes 45.6, which rounds to 46 and shows as "46%".
		remain_hp.Text = Util.AppendString(Mathf.RoundToInt(_controller.HP.NormalizedHP * 100f), '%');
	}

	public void UpdateGauge(Affect_Damage affect)
	{
		float normalizedHP = controller.HP.NormalizedHP;
		if (normalizedHP > 0f)
		{
			gauge.Value = normalizedHP;
			remain_hp.Text = Util.AppendString(Mathf.RoundToInt(normalizedHP * 100f), '%');
		}
		else
		{
			PlayerHUD.Instance.RemoveHP(controller);
		}
	}
}
