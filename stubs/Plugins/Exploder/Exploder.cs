// Stand-in for the Exploder asset (namespace Exploder): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace Exploder
{
	public class ExploderObject : MonoBehaviour
	{
		public enum ExplosionState
		{
			ExplosionFinished,
		}
	}

	public class Fragment : MonoBehaviour
	{
		public MeshRenderer meshRenderer;

		void Awake()
		{
			meshRenderer = GetComponent<MeshRenderer>();
			if(meshRenderer == null)
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
			FragmentPool.Instance.fragments.Add(this);
		}

		void OnDestroy()
		{
			FragmentPool.Instance.fragments.Remove(this);
		}
	}

	public class FragmentPool
	{
		public static readonly FragmentPool Instance = new FragmentPool();

		public List<Fragment> fragments = new List<Fragment>();

		public List<Fragment> GetActiveFragments()
		{
			return fragments.FindAll(f => f != null && f.gameObject.activeInHierarchy);
		}
	}
}
