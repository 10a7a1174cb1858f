/*
 * Makes this object's collider a trigger on the "trigger" layer. When a Player-tagged collider
 * enters, stays in or leaves it, the matching binding array is broadcast. Enter and exit return
 * whether the collider was the Player, so overrides can build on that.
 */
using UnityEngine;
using System.Reflection;

[RequireComponent(typeof(Collider))]
public class Trigger : MonoBehaviour
{
	public ComponentBinding[] InTrigger;
	public ComponentBinding[] StayTrigger;
	public ComponentBinding[] OutTrigger;

	protected virtual void Awake()
	{
		collider.isTrigger = true;
		gameObject.layer = LayerMask.NameToLayer("trigger");
	}

	protected virtual bool OnTriggerEnter(Collider collider)
	{
		if(collider.CompareTag("Player"))
		{
			BroadCastEvent(InTrigger);

			return true;
		}

		return false;
	}

	protected virtual bool OnTriggerExit(Collider collider)
	{
		if (collider.CompareTag("Player"))
		{
			BroadCastEvent(OutTrigger);

			return true;
		}

		return false;
	}

	protected virtual void OnTriggerStay(Collider collider)
	{
		if(collider.CompareTag("Player"))
		{
			BroadCastEvent(StayTrigger);
		}
	}

	/// <summary>
	/// Removes only this component, while Destroy() below removes the whole GameObject.
	/// </summary>
	public virtual void End()
	{
		Destroy(this);
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	protected void BroadCastEvent(ComponentBinding[] bindings)
	{
		if (null != bindings)
		{
			// Entries with a null component are skipped, and a null array does nothing.
			for (int i = 0, n = bindings.Length; i < n; ++i)
			{
				ComponentBinding binding = bindings[i];
				if (binding.component != null)
				{
					// Reflection calls the named public instance method with no arguments, so a
					// misspelled or parameterized method throws at runtime.
					binding.component.GetType().InvokeMember(binding.method,
						BindingFlags.Public | BindingFlags.Instance |
						BindingFlags.InvokeMethod,
						null, binding.component, null);
				}
			}
		}
	}
}
