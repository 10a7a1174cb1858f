/*
 * Turns a game object into an owned, inert object on the dummy layer, with its renderer, collider
 * and children gone.
 */
using UnityEngine;

public class Dummy : MonoBehaviour
{
	protected MoveController owner = null;		// 생성자

	#region Fuctions
	/// <summary>
	/// Children are destroyed from the last index down because DestroyImmediate removes each one at
	/// once, which would shift the indices of those after it.
	/// </summary>
	public virtual void Init(MoveController controller)
	{
		owner = controller;

		// Set layer
		gameObject.layer = LayerMask.NameToLayer("dummy");

		// Disable renderer
		if (renderer != null)
			renderer.enabled = false;

		// Disable collider
		if (collider != null)
			collider.enabled = false;

		// 자식 제거
		for (int i = transform.childCount - 1; i >= 0; i--)
			DestroyImmediate(transform.GetChild(i).gameObject);
	}

	/// <summary>
	/// Returns null until Init has run.
	/// </summary>
	public MoveController GetOwner()
	{
		return owner;
	}
	#endregion	// Functions	
}
