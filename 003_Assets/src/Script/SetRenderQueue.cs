/*
 * On Awake, sets the render queue of each child renderer's materials from m_queues, matched by
 * material slot index.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {
	[SerializeField]
	protected int[] m_queues = new int[]{ 3000 };
	
	protected void Awake()
	{
		Renderer[] renderList = GetComponentsInChildren<Renderer>();

		foreach( Renderer r in renderList )
		{
			var materials = r.materials;
			// The loop stops at the shorter array, so three materials and one queue value change
			// only slot 0.
			for( int i = 0; i < materials.Length && i < m_queues.Length; ++i )
			{
				materials[i].renderQueue = m_queues[i];
			}
		}
	}
}
