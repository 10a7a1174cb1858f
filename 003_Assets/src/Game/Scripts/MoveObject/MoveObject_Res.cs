/*
 * Holds two unrelated components. Cloudy sweeps an object back and forth along the camera's
 * horizontal right axis using chained iTween moves. ConnectShackle builds a physics rope with
 * QuickRope2 hanging from this object, fixes this object to the rope's body, and re-parents the
 * rope end to a "Shackle_L" transform when one is found under the root.
 */
using UnityEngine;
using System.Collections;

public class Cloudy : MonoBehaviour
{
	public float speed = 0.1f;
	public float distance = 5.0f;

	Vector3 direction = Vector3.zero;

	void Start()
	{
		Quaternion rotation = Quaternion.Euler(0.0f, UnityEngine.Camera.main.transform.eulerAngles.y, 0.0f);
		// Only the camera's yaw is used, so the sweep stays horizontal.
		direction = rotation * transform.right;

		// MoveTo flips the direction before moving. With a distance of 5, the first leg goes 2.5
		// one way and each later leg 5 the other way, swinging 2.5 either side of the start.
		MoveTo(distance/2.0f);
	}

	void MoveTo(float distance)
	{
		direction = -direction;
		Vector3 dest = transform.position + direction * distance;
		Hashtable ht = new Hashtable();
		ht.Add("position", dest);
		ht.Add("speed", speed);
		ht.Add("easetype", iTween.EaseType.linear);
		// iTween calls OnArrive when each leg ends, which starts the next leg, so the sweep never
		// stops.
		ht.Add("oncomplete", "OnArrive");
		iTween.MoveTo(gameObject, ht);
	}

	void OnArrive()
	{
		MoveTo(distance);
	}
}

public class ConnectShackle : MonoBehaviour
{
	public GameObject linkPrefab = null;
	public float mass = 1.0f;
	public float linkScale = 0.3f;
	public float length = 2.0f;

	void Start()
	{
		// 몬스터에 로프 만들기
		GameObject ropeObj = new GameObject("Rope");
		if (ropeObj != null)
		{
			ropeObj.transform.parent = transform;
			ropeObj.transform.localPosition = new Vector3(0.0f, 0.2f, 0.1f);
			ropeObj.transform.localRotation = Quaternion.identity;

			QuickRope2 ConnectRope = ropeObj.AddComponent<QuickRope2>();
			if (ConnectRope != null)
			{
				// Rope의 Local Position을 설정
				ConnectRope.ropeEnd = new GameObject("Rope_End");
				ConnectRope.ropeEnd.transform.parent = transform;
				// The end is first placed length units straight below this object; a length of 2
				// gives (0, -2, 0).
				ConnectRope.ropeEnd.transform.localPosition = new Vector3(0, -length, 0);
				ConnectRope.ropeEnd.transform.localRotation = Quaternion.identity;

				// 로프의 Scale을 설정
				ConnectRope.jointSpacing = linkScale;

				// Physic 구현
				ConnectRope.enablePhysics = true;
				ConnectRope.mass = mass;

				// 로프를 SetPrefab
				QuickRope2Prefab rope2Prefab = ConnectRope.gameObject.AddComponent<QuickRope2Prefab>();
				if (rope2Prefab != null)
				{
					rope2Prefab.jointScale = linkScale;
					rope2Prefab.prefab = linkPrefab;
				}
				// 로프를 Connect
				ConnectRope.ApplyRopeSettings();

				ConnectRope.rigidbody.isKinematic = true;

				// 로프의 Tip을 Monster와 Connect
				FixedJoint fixedJoint = gameObject.AddComponent<FixedJoint>();
				if (fixedJoint != null)
				{
					// In Unity, adding a FixedJoint brings a Rigidbody with it, and rigidbody
					// refers to that body here. It is made kinematic so physics does not move it.
					rigidbody.isKinematic = true;
					fixedJoint.connectedBody = ConnectRope.rigidbody;
				}

				Transform root = transform.root;
				if (root != null)
				{
					// If the name is not found, the rope end keeps its place below this object.
					Transform shackle_l = Util.FindRecursively(root, "Shackle_L");
					if (shackle_l != null)
					{
						ConnectRope.ropeEnd.transform.parent = shackle_l.transform;
						ConnectRope.ropeEnd.transform.localPosition = Vector3.zero;
						ConnectRope.ropeEnd.transform.localRotation = Quaternion.identity;
						ConnectRope.ropeEnd.rigidbody.isKinematic = true;
					}
				}
			}
		}
	}
}
