// Stand-in for PathologicalGames PoolManager (SpawnPool, PrefabPool): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class PrefabPool
    {
        public Transform prefab;
        public int limitAmount = 100;
        internal SpawnPool spawnPool;
        internal List<Transform> spawned = new List<Transform>();
        internal List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab) { this.prefab = prefab; }

        public int totalCount { get { return spawned.Count + despawned.Count; } }

        public Transform SpawnNew(Vector3 pos, Quaternion rot)
        {
            GameObject go = (GameObject)Object.Instantiate(prefab.gameObject, pos, rot);
            Transform inst = go.transform;
            if (spawnPool != null) inst.parent = spawnPool.transform;
            go.SetActive(true);
            spawned.Add(inst);
            return inst;
        }

        internal Transform Spawn(Vector3 pos, Quaternion rot)
        {
            despawned.RemoveAll(t => t == null);
            if (despawned.Count == 0) return SpawnNew(pos, rot);
            Transform inst = despawned[0];
            despawned.RemoveAt(0);
            spawned.Add(inst);
            if (spawnPool != null) inst.parent = spawnPool.transform;
            inst.position = pos;
            inst.rotation = rot;
            inst.gameObject.SetActive(true);
            return inst;
        }

        internal void Despawn(Transform inst)
        {
            spawned.Remove(inst);
            // Here limitAmount caps the despawned list and destroys any surplus; in PoolManager it
            // caps all instances only when limitInstances is on, and trimming despawned ones is
            // done by the cullDespawned and cullAbove settings.
            if (despawned.Count >= limitAmount) { Object.Destroy(inst.gameObject); return; }
            inst.gameObject.SetActive(false);
            despawned.Add(inst);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public bool logMessages;
        List<PrefabPool> prefabPools = new List<PrefabPool>();

        public PrefabPool GetPrefabPool(GameObject prefab)
        {
            foreach (PrefabPool p in prefabPools)
                if (p.prefab != null && p.prefab.gameObject == prefab) return p;
            return null;
        }

        public void CreatePrefabPool(PrefabPool prefabPool, Vector3 pos)
        {
            if (GetPrefabPool(prefabPool.prefab.gameObject) != null) return;
            prefabPool.spawnPool = this;
            prefabPools.Add(prefabPool);
            if (logMessages) Debug.Log("SpawnPool " + name + ": created pool for " + prefabPool.prefab.name);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab.transform, pos, rot); }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            PrefabPool p = GetPrefabPool(prefab.gameObject);
            if (p == null)
            {
                p = new PrefabPool(prefab);
                CreatePrefabPool(p, pos);
            }
            Transform inst = p.Spawn(pos, rot);
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            if (logMessages) Debug.Log("SpawnPool " + name + ": spawned " + inst.name);
            return inst;
        }

        public bool IsSpawned(Transform instance)
        {
            foreach (PrefabPool p in prefabPools) if (p.spawned.Contains(instance)) return true;
            return false;
        }

        public void Despawn(Transform instance) { Despawn(instance, null); }

        public void Despawn(Transform instance, Transform parent)
        {
            foreach (PrefabPool p in prefabPools)
            {
                if (!p.spawned.Contains(instance)) continue;
                instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
                p.Despawn(instance);
                instance.parent = parent != null ? parent : transform;
                if (logMessages) Debug.Log("SpawnPool " + name + ": despawned " + instance.name);
                return;
            }
            Debug.LogWarning("SpawnPool " + name + ": " + instance.name + " was not spawned by this pool");
        }
    }
}
