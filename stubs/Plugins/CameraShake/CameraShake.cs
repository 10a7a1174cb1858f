// Stand-in for Thinksquirrel CameraShake: written from the project's callers; it keeps the distance set on it and moves nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Thinksquirrel.Utilities
{
	public class CameraShake : MonoBehaviour
	{
		private static List<CameraShake> instances = new List<CameraShake>();

		public float distance;

		void OnEnable() { instances.Add(this); }
		void OnDisable() { instances.Remove(this); }

		public static CameraShake[] GetComponents()
		{
			return instances.ToArray();
		}

		/// <summary>
		/// Empty here, while the real CameraShake shakes its cameras.
		/// </summary>
		public void Shake()
		{
		}
	}
}
