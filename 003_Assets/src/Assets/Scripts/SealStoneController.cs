/*
 * Runs a stationary monster that shatters into physics debris when it dies. Awake assigns a GUID
 * and caches components, and Start runs Reset. Reset registers with the game manager and builds a
 * convex hull from the child mesh. On death, BreakAll cuts that hull with three random planes
 * through the collider's center. Each non-empty piece becomes a new rigidbody object under the
 * first child. The original renderer and collider are switched off, and decay starts after
 * holdTime seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Com.Noodle;
using Com.Noodle.Graphics;

public class SealStoneController : MonsterController
{
    /// <summary>
    /// Built in Reset; Split returns without cutting if this is still null or empty.
    /// </summary>
    private IHull hull;
    /// <summary>
    /// Total mass shared among the debris pieces by their volume.
    /// </summary>
    public float mass = 100.0f;
    /// <summary>
    /// Size of the impulse given to each piece in a random direction.
    /// </summary>
    public float force = 100.0f;
    public float holdTime = 3.0f;

    protected override void Awake()
    {
        GenerateGUID();
        Init();
    }

    // Use this for initialization
    protected override void Start ()
    {
        Reset();
	}

    protected override void Init()
    {
        cachedTransform = transform;
        cachedCollider = collider;
        hp = GetComponent<HP>();
        characterAnimation = GetComponentInChildren<CharacterAnimation>();
        if (characterAnimation != null)
        {
            characterAnimation.Init(this);
        }
        decay = GetComponent <Decay>();
        gm = Util.GetGameManager();
        if (cachedCollider != null)
        {
            cachedCollider.enabled = true;
        }
    }

    /// <summary>
    /// The hull must be built here, before any death, because Split depends on it. Back attacks are
    /// turned off for this monster.
    /// </summary>
    protected override void Reset()
    {
        gameObject.tag = "Monster";
        playerHUD = PlayerHUD.Instance;

        SetAbility();
        if (hp != null)
        {
            hp.SetBlinkMaterial();
        }
        Targetable();
        backAttackable = false;

        if (gm != null)
        {
            gm.RegisterEnemy(this);
        }
        if (blastEffectPrefab != null)
        {
            Pools.AddToParticlePool(GUID, blastEffectPrefab.gameObject);
        }
        if (characterAnimation != null)
        {
            characterAnimation.Reset();
        }

        var mesh = GetComponentInChildren<MeshFilter>().sharedMesh;
        hull = new FastHull(mesh);
    }

    protected override void OnDestroy()
    {
        if (gm != null)
        {
            gm.RemoveEnemy(this);
        }
    }

    public override bool IsTargetable()
    {
        if (!targetable)
            return false;
        if (!hp.IsAlive)
            return false;
        return true;
    }

    // Update is called once per frame
    protected override void Update ()
    {
	}

    protected override void FixedUpdate()
    {
    }

    /// <summary>
    /// Damage is applied first, so a hit that kills skips the HUD update. The HUD is updated only
    /// for hits that do physical damage.
    /// </summary>
    public override void OnDamage(Affect_Damage affect)
    {
        if (hp != null)
        {
            hp.OnDamage(affect);
        }

        if (!hp.IsAlive)
        {
            return;
        }

        if (playerHUD != null)
        {
            if (affect.GetPhysicalDamage() > 0)
            {
                playerHUD.UpdateHP(this, affect);
            }
        }
    }
    
    /// <summary>
    /// StartDecay runs holdTime seconds later, giving the debris time to scatter first.
    /// </summary>
    public override void OnDie(Affect_Damage affect)
    {
        // blast effect
        if (blastEffectPrefab != null)
        {
            CreateParticle(blastEffectPrefab, "Center");
        }

        if (playerHUD != null)
        {
            playerHUD.RemoveHP(this);
        }
        
        BreakAll();
        
        if (spawner != null)
        {
            spawner.OnSpawnedDie();
        }

        Invoke("StartDecay", holdTime);
    }

    /// <summary>
    /// Disabling the NavMeshObstacle stops the stone from carving the nav mesh once it is broken.
    /// Each plane passes through the collider's bounds center with a random normal, so every cut
    /// goes through the middle of the stone.
    /// </summary>
    private void BreakAll()
    {
        NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();
        if (obstacle != null)
        {
            obstacle.enabled = false;
        }
        var planes = new Plane[3];
        for (var i = 0; i < planes.Length; i++)
        {
            planes[i] = new Plane(UnityEngine.Random.onUnitSphere, cachedCollider.bounds.center);
        }
        Split(planes);
        if (decay != null)
        {
            decay.Init(cachedTransform);
        }
    }

    private void Split(Plane[] planes)
    {
        if ((planes == null) || (planes.Length == 0))
            return;

        if ((hull == null) || hull.IsEmpty)
            return;

        var uvMapper = GetComponent<UvMapper>();
        var colorMapper = GetComponent<ColorMapper>();

        // convert planes to local space
        Vector3[] points;
        Vector3[] normals;
        ConvertPlanesToLocalspace(planes, out points, out normals);

        // create new hulls
        List<IHull> newHulls;
        CreateNewHulls(uvMapper, colorMapper, points, normals, out newHulls);

        // create new objects
        GameObject[] newGameObjects;
        CreateNewGameObjects(newHulls, out newGameObjects);
    }

    /// <summary>
    /// The point nearest the world origin on each plane is normal × −distance. That point and the
    /// normal are moved into this transform's local space. The normal is scaled by localScale and
    /// renormalized so the cut matches the mesh's local coordinates.
    /// </summary>
    private void ConvertPlanesToLocalspace(Plane[] planes, out Vector3[] points, out Vector3[] normals)
    {
        points = new Vector3[planes.Length];
        normals = new Vector3[planes.Length];

        for (var i = 0; i < planes.Length; i++)
        {
            var plane = planes[i];
            var point = cachedTransform.InverseTransformPoint(plane.normal * -plane.distance);
            var normal = cachedTransform.InverseTransformDirection(plane.normal);
            normal.Scale(cachedTransform.localScale);
            normal.Normalize();
            points[i] = point;
            normals[i] = normal;
        }
    }

    /// <summary>
    /// Treats the list as a queue. For each plane, n stores the count before cutting, so pieces
    /// added during that pass are not cut again by the same plane. Index 0 is always the oldest
    /// piece still waiting. For example, three planes turn 1 hull into at most 2, then 4, then 8
    /// pieces, and empty halves are dropped.
    /// </summary>
    private void CreateNewHulls(UvMapper uvMapper, ColorMapper colorMapper, Vector3[] points, Vector3[] normals, out List<IHull> newHulls)
    {
        newHulls = new List<IHull>();
        newHulls.Add(hull);
        
        for (var i = 0; i < points.Length; i++)
        {
            for (int j = 0, n = newHulls.Count; j < n; j++)
            {
                var targetHull = newHulls[0];

                // split hull by current plane
                IHull forward;
                IHull back;
                targetHull.Split(points[i], normals[i], true, uvMapper, colorMapper, out forward, out back);

                // remove split target
                newHulls.Remove(targetHull);

                // add as new hull
                if (!forward.IsEmpty)
                {
                    newHulls.Add(forward);
                }
                if (!back.IsEmpty)
                {
                    newHulls.Add(back);
                }
            }
        }
    }

    /// <summary>
    /// A piece's volume is taken from its mesh's bounding box. Its mass is its share of the total.
    /// For example, with mass 100, a piece of volume 2 out of a total of 8 weighs 25.
    /// </summary>
    private void CreateNewGameObjects(IList<IHull> newHulls, out GameObject[] newGameObjects)
    {
        var areas = new Mesh[newHulls.Count];
        var volumes = new float[newHulls.Count];
        
        var totalVolume = 0f;
        for (var i = 0; i < newHulls.Count; i++)
        {
            var mesh = newHulls[i].GetMesh();

            var v = mesh.bounds.size;
            var volume = v.x * v.y * v.z;
            areas[i] = mesh;
            volumes[i] = volume;
            totalVolume += volume;
        }

        // セグメント化を行った場合はセルフに設定されているメッシュを外す。
        GetComponentInChildren<MeshFilter>().sharedMesh = null;
        var collider = GetComponentInChildren<MeshCollider>();
        if (collider != null)
        {
            collider.sharedMesh = null;
        }

        newGameObjects = new GameObject[newHulls.Count];
        var renderer = GetComponentInChildren<Renderer>();
        for (var i = 0; i < newHulls.Count; i++)
        {
            var area = areas[i];
            var volume = volumes[i];

            // handle empty objects
            if (area.vertexCount <= 0)
            {
                continue;
            }

            // create new gameObject
            var go = new GameObject();
            if (go != null)
            {
                go.layer = LayerMask.NameToLayer("debris");
                var filter = go.AddComponent<MeshFilter>();
                if (filter != null)
                {
                    filter.sharedMesh = area;
                }
                if (renderer != null)
                {
                    var r = go.AddComponent<MeshRenderer>();
                    if (r != null)
                    {
                        r.sharedMaterial = renderer.sharedMaterial;
                        r.useLightProbes = true;
                    }
                }
                // A MeshCollider must be convex to collide while its Rigidbody is not kinematic.
                var c = go.AddComponent<MeshCollider>();
                if (c != null)
                {
                    c.sharedMesh = area;
                    c.convex = true;
                }
                var rigidBody = go.AddComponent<Rigidbody>();
                if (rigidBody != null)
                {
                    rigidBody.mass = mass * (volume / totalVolume);
                    if (!rigidBody.isKinematic)
                    {
                        rigidBody.AddForce(UnityEngine.Random.onUnitSphere * force, ForceMode.Impulse);
                    }
                }

                var goTf = go.transform;
                // Pieces sit under the first child with its rotation. Each piece's position is its
                // mesh's bounds center in that child's local space.
                var parentTf = cachedTransform.GetChild(0);
                goTf.rotation = parentTf.rotation;
                goTf.parent = parentTf;
                goTf.localPosition = filter.sharedMesh.bounds.center;
                goTf.localScale = Vector3.one;

                newGameObjects[i] = go;
            }
        }

        // The whole stone is hidden and made non-solid only after all pieces exist.
        if (renderer != null)
        {
            renderer.enabled = false;
        }
        if (cachedCollider != null)
        {
            cachedCollider.enabled = false;
        }
    }
    
	protected override void OnEnd()
	{
		if (spawner != null)
		{
			spawner.OnSpawnedEnd();
		}
	}
	
	/// <summary>
	/// Always returns 0 for any attacker.
	/// </summary>
	public override int TryGuard(MoveController attacker)
    {
        return 0;
    }
}
