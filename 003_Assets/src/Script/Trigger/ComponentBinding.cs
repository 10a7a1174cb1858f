/*
 * A serializable pairing of a component and a method name for trigger events.
 */
using UnityEngine;

[System.Serializable]
public class ComponentBinding
{
	public Component component;
	public string method;

	public ComponentBinding()
	{
	}

	public ComponentBinding(Component component, string method)
	{
		this.component = component;
		this.method = method;
	}
}
