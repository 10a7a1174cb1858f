/*
 * Turns a one-hit-point object into physics debris when it dies. Reset wraps the object's shared
 * mesh in a FastHull; on death BreakAll cuts it with three random planes through the collider's
 * centre, each plane splitting every piece made so far. Each non-empty piece becomes a child
 * GameObject on the debris layer with its own mesh, convex collider and rigidbody, taking a share
 * of the total mass by bounding-box volume and a random impulse, while the original renderer and
 * collider are hidden. Decay is scheduled holdTime seconds after death, and OnEnd destroys the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(HP))]
[RequireComponent(typeof(DummyAnimation))]
[RequireComponent(typeof(Decay))]
[RequireComponent(typeof(TargetUvMapper))]
public class BreakableController : MoveController
{
	/// <summary>
	/// Hull of the intact mesh, rebuilt on each Reset and used as the first piece to split.
	/// </summary>
	private IHull hull;
	
	/// <summary>
	/// Total mass shared out among the debris pieces.
	/// </summary>
	public float mass = 100;
	/// <summary>
	/// Size of the random impulse given to each piece.
	/// </summary>
	public float force = 100;
	/// <summary>
	/// Seconds between death and the StartDecay call.
	/// </summary>
	public float holdTime = 3;

	protected override void Init()
	{
		base.Init();
	
		if (cachedCollider) {
			cachedCollider.enabled = true;
		}
	}
	
	protected override void Reset()
	{
		if (blastEffectPrefab != null) {
			// The blast effect is pooled under this object's GUID so OnDie can spawn it.
			Pools.AddToParticlePool(GUID, blastEffectPrefab.gameObject);
		}
		
		if (characterAnimation != null) {
			characterAnimation.Reset();
		}
		
		if (hp != null) {
			hp.maxHealth = 1;
			hp.Reset();
		}

		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		// The mesh is marked for frequent updates before the hull is built from it.
		mesh.MarkDynamic();
		hull = new FastHull(mesh);
	}

	/// <summary>
	/// Empty, so the base class's physics-step logic does not run for this object.
	/// </summary>
	protected override void FixedUpdate(){}

	public override void OnDamage(Affect_Damage affect)
	{
		if (hp != null) {
			hp.OnDamage(affect, false);
		}
		
		if(hp.IsAlive == false) {
			return;
		}
	}

	public override void OnDie(Affect_Damage affect)
	{
		if (blastEffectPrefab != null) {
			CreateParticle(blastEffectPrefab, "Center", false);
		}

		BreakAll();

		// Deaths without a damage affect are not recorded as object breaks.
		if(affect != null) {
			gm.Recorder.OnObjectBreak();
		}
		
		Invoke("StartDecay", holdTime);
	}

	void BreakAll()
	{
		// Disabling the obstacle keeps the vanished intact shape from still blocking navigation.
		NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();
		if (obstacle != null) {
			obstacle.enabled = false;
		}
		Plane[] planes = new Plane[3];
		for (int i = 0; i < planes.Length; ++i){
			// Each plane has a random normal and passes through the collider's bounds centre; this
			// needs the collider before CreateNewGameObjects disables it.
			planes[i] = new Plane(Random.onUnitSphere, cachedCollider.bounds.center);
		}

		Split(planes);
		
		if(decay != null)
			decay.Init(cachedTransform);
	}

	void Split(Plane[] planes)
	{
		// Nothing is split without planes or when the hull is missing or empty.
		if(planes != null && planes.Length > 0)
		if (hull != null && hull.IsEmpty == false)
		{
			UvMapper uvMapper 		= GetComponent<UvMapper>();
			ColorMapper colorMapper = GetComponent<ColorMapper>();
			
			Vector3[] points, normals;
			ConvertPlanesToLocalspace(planes, out points, out normals);
			
			List<IHull> newHulls;
			CreateNewHulls(uvMapper, colorMapper, points, normals, out newHulls);
			
			GameObject[] newGameObjects;
			CreateNewGameObjects(newHulls, out newGameObjects);
		}
	}

	void ConvertPlanesToLocalspace(Plane[] planes, out Vector3[] points, out Vector3[] normals)
	{
		points = new Vector3[planes.Length];
		normals = new Vector3[planes.Length];
		for(int i = 0; i < planes.Length; ++i)
		{
			Plane p = planes[i];
			
			// p.normal * -p.distance is the plane's point closest to the world origin; point and
			// normal move into local space, and the normal is scaled by localScale and
			// renormalised.
			Vector3 point = cachedTransform.InverseTransformPoint(p.normal * -p.distance);
			Vector3 normal = cachedTransform.InverseTransformDirection(p.normal);
			normal.Scale(cachedTransform.localScale);
			normal.Normalize();
			
			points[i] = point;
			normals[i] = normal;
		}
	}

	void CreateNewHulls(UvMapper uvMapper, ColorMapper colorMapper, Vector3[] points, Vector3[] normals, out List<IHull> newHulls)
	{
		newHulls = new List<IHull>();
		newHulls.Add(hull);
		
		for(int plane = 0; plane < points.Length; ++plane)
		{
			for(int j = 0, count = newHulls.Count; j < count; ++j)
			{
				// Each pass removes the front hull and appends its halves at the back; the count
				// fixed beforehand stops new halves being cut again by the same plane, so three
				// planes give at most 8 pieces.
				IHull h = newHulls[0];
				IHull above, below;
				h.Split(points[plane], normals[plane], true, uvMapper, colorMapper, out above, out below);
				newHulls.Remove(h);
				// Empty halves are dropped, so a plane missing a piece leaves it whole.
				if(above.IsEmpty == false)
					newHulls.Add(above);
				if(below.IsEmpty == false)
					newHulls.Add(below);
			}
		}
	}

	void CreateNewGameObjects(IList<IHull> newHulls, out GameObject[] newGameObjects)
	{
		Mesh[] newHullMeshes = new Mesh[newHulls.Count];
		float[] mass = new float[newHulls.Count];
		float massSum = 0;
		for (int i = 0; i < newHulls.Count; ++i) 
		{
			Mesh mesh = newHulls[i].GetMesh();
			Vector3 s = mesh.bounds.size;
			// A piece's weight is its bounding-box volume, e.g. a 1×2×3 box weighs 6.
			float m = s.x * s.y * s.z;
			newHullMeshes[i] = mesh;
			mass[i] = m;
			massSum += m;
		}
		
		// Clearing the original meshes leaves only the new pieces with geometry.
		GetComponent<MeshFilter>().sharedMesh = null;
		var mc = GetComponent<MeshCollider>();
		if (mc != null) {
			mc.sharedMesh = null;
		}
		
		newGameObjects = new GameObject[newHulls.Count];
		for (int i = 0; i < newHulls.Count; ++i) 
		{
			Mesh thisMesh = newHullMeshes[i];
			float thisMass = mass[i];
			// Pieces with no vertices get no GameObject and leave a null entry.
			if (thisMesh.vertexCount > 0) {
				GameObject go = new GameObject();
				if (go != null) {
					go.layer = LayerMask.NameToLayer("debris");

					MeshFilter mf = go.AddComponent<MeshFilter>();
					if (mf != null) {
						mf.sharedMesh = thisMesh;
					}

					MeshRenderer mr = go.AddComponent<MeshRenderer>();
					if (mr != null) {
						mr.sharedMaterial = renderer.sharedMaterial;
						mr.useLightProbes = true;
					}

					MeshCollider mc2 = go.AddComponent<MeshCollider>();
					if (mc2 != null) {
						mc2.sharedMesh = thisMesh;
						// Unity requires a mesh collider on a non-kinematic rigidbody to be
						// convex.
						mc2.convex = true;
					}

					Rigidbody rb = go.AddComponent<Rigidbody>();
					if (rb != null) {
						// With volumes 1 and 3 and mass 100, the pieces get 25 and 75.
						rb.mass = this.mass * (thisMass / massSum);
						if (!rb.isKinematic) {
							rb.AddForce(Random.onUnitSphere * force, ForceMode.Impulse);
						}
					}

					Transform parent = go.transform;
					Transform current = cachedTransform;
					parent.rotation = current.rotation;
					// Pieces are children of the original object and keep unit local scale.
					parent.parent = current;
					parent.localPosition = mf.sharedMesh.bounds.center;
					parent.localScale = Vector3.one;
					
					newGameObjects[i] = go;
				}
			}
		}

		// The intact object is hidden and loses collision, leaving only the debris.
		if (renderer != null) {
			renderer.enabled = false;
		}
		if (cachedCollider != null) {
			cachedCollider.enabled = false;
		}
	}

	protected override void OnEnd()
	{
		Destroy(gameObject);
	}
}
