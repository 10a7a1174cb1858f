/*
 * Turns a dummy body part into a pick target. Init adds a disabled Picker bound to OnPicked. On
 * and Off switch the picker and its mark, and move the layer between "trigger" and "dummy".
 * OnPicked reports a hold to the owner, and Broken releases the part and discards the picker.
 */
using UnityEngine;
using BMNet;

public class BreakablePart : Dummy
{
	public BodyParts part = default(BodyParts);
	Picker picker = null;

	#region Fuctions
	public BreakablePart()
		: base()
	{
		
	}
	
	public override void Init(MoveController owner)
	{
		base.Init(owner);

		// An unset part means the dummy cannot be picked. Broken clears part, so later calls to
		// On, Off and Init do nothing.
		if (part == default(BodyParts))
			return;

		if (picker == null)
		{
			picker = gameObject.AddComponent<Picker>();
			picker.AddHitBinding(this, "OnPicked");
			picker.enabled = false;
		}
	}

	public void On()
	{
		if (part == default(BodyParts))
			return;

		if (picker == null)
			return;

		if (picker.enabled)
			return;

		picker.enabled = true;

		Vector3 pos = transform.position;
		// The mark sits half a unit above the part.
		pos.y += 0.5f;
		picker.SetMark(pos, Quaternion.identity);

		gameObject.layer = LayerMask.NameToLayer("trigger");
	}

	public void Off()
	{
		if (part == default(BodyParts))
			return;

		if (picker == null)
			return;

		if (picker.enabled == false)
			return;

		picker.RemoveMark();
		picker.enabled = false;

		gameObject.layer = LayerMask.NameToLayer("dummy");
	}

	public void Broken()
	{
		if (owner != null)
			owner.OnPart_Release(this);

		if (picker != null)
		{
			picker.End();
			picker = null;
		}

		part = default(BodyParts);

		gameObject.layer = LayerMask.NameToLayer("dummy");
	}

	public void OnPicked()
	{
		if (owner != null)
		{
			owner.OnPart_Hold(this);
			gameObject.layer = LayerMask.NameToLayer("dummy");
		}
	}
	#endregion	// Functions
}
