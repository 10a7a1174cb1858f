using UnityEngine;

public class Dummy : MonoBehaviour
{
	protected MoveController owner = null;		// 생성자

	#region Fuctions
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
		foreach (Transform t in transform)
			DestroyImmediate(t.gameObject);
	}

	public MoveController GetOwner()
	{
		return owner;
	}
	#endregion	// Functions	
}
