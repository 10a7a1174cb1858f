/*
 * A trigger that shows a picker on PlayerHUD while a player is inside and fires its bindings when
 * hit. visible records whether the HUD accepted the picker, so Hide only asks the HUD to hide a
 * picker it is showing. OnTriggerHit hides the picker and broadcasts both the inspector bindings
 * and those added with AddHitBinding. SetMark keeps at most one mark child.
 */
using UnityEngine;
using System.Collections.Generic;

public class Picker : Trigger
{
	public ComponentBinding[] HitTrigger;
	public GameObject markPrefab;

	private List<ComponentBinding> hitBindings = new List<ComponentBinding>();
	private GameObject mark;
	private bool visible;

	public void AddHitBinding(Component component, string method)
	{
		hitBindings.Add(new ComponentBinding(component, method));
	}

	protected override bool OnTriggerEnter(Collider collider)
	{
		if (!enabled || !base.OnTriggerEnter(collider))
			return false;

		Show();
		return true;
	}

	protected override void OnTriggerStay(Collider collider)
	{
		base.OnTriggerStay(collider);

		// Retries every frame while a Player-tagged collider stays, which covers a HUD that
		// refused earlier or a hide in between.
		if (enabled && !visible && collider.CompareTag("Player"))
			Show();
	}

	protected override bool OnTriggerExit(Collider collider)
	{
		if (!base.OnTriggerExit(collider))
			return false;

		Hide();
		return true;
	}

	void Show()
	{
		if (PlayerHUD.Instance != null)
			visible = PlayerHUD.Instance.VisiblePicker(this);
	}

	void Hide()
	{
		if (visible && PlayerHUD.Instance != null)
			PlayerHUD.Instance.HidePicker(this);
		visible = false;
	}

	public void OnTriggerHit()
	{
		Hide();
		BroadCastEvent(HitTrigger);
		BroadCastEvent(hitBindings.ToArray());
	}

	public void SetMark(Vector3 pos, Quaternion rot)
	{
		// Any earlier mark is destroyed first, and the new one is parented to the picker.
		RemoveMark();
		if (markPrefab != null)
		{
			mark = Instantiate(markPrefab, pos, rot) as GameObject;
			mark.transform.parent = transform;
		}
	}

	public void RemoveMark()
	{
		if (mark != null)
			Destroy(mark);
		mark = null;
	}

	void OnDisable()
	{
		Hide();
	}

	public override void End()
	{
		RemoveMark();
		Hide();
		base.End();
	}
}
