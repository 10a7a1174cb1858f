/*
 * Builds a static display model of a player character at the spawner's cached position, once,
 * right when the object wakes. Spawn combines the weapon and armor onto a Dummy prefab, resets its
 * Animator, strips weapon trails and takes over the spawner's light. Despawn destroys the model so
 * a later Spawn can rebuild it.
 */
using UnityEngine;

public class DummySpawner : PlayerBaseSpawner
{
    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    public override GameObject Spawn()
    {
        // Later calls return the existing model, so only the first call builds one.
        if (spawned != null) return spawned;

        SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(weapon);
        GameObject prefab = ResourcesMgr.LoadResource("Player/" + data.Type + "/Dummy") as GameObject;
        GameObject player = Instantiate(prefab, cachedPosition, cachedRotation) as GameObject;

        if (player != null)
        {
            spawned = character.Combine(false,true, player, weapon, new int[] { upper, lower, head, gloves, boots });
            spawned.SetActive(true);

            Animator child_animator = spawned.GetComponentInChildren<Animator>();
            // Rebind makes the Animator re-resolve its bindings against the hierarchy that Combine
            // produced.
            child_animator.Rebind();

            RemoveWeaponTrail(spawned.transform);

            Light spawned_light = spawned.GetComponentInChildren<Light>() as Light;
            // With a spawner light and lighting on, its settings move onto the dummy's light and
            // the spawner's own light is switched off, so one light remains. Otherwise the dummy's
            // light is turned off.
            if (light != null && GameCore.useLight)
            {
                spawned_light.color = light.color;
                spawned_light.intensity = light.intensity;
                spawned_light.range = light.range;
                spawned_light.renderMode = light.renderMode;
                spawned_light.cullingMask = light.cullingMask;
                light.enabled = false;
            }
            else
            {
                spawned_light.enabled = false;
            }
        }

        return spawned;
    }

    //멜리우스 트레일을 빼주고 ~ 
    private void RemoveWeaponTrail(Transform dummy)
    {
        Transform right_hand = Util.FindRecursively(dummy, "Weapon_R");
        if (right_hand != null)
        {
            MeleeWeaponTrail r_trail = right_hand.GetComponentInChildren<MeleeWeaponTrail>();
            if (r_trail != null)
            {
                Destroy(r_trail.gameObject);
            }
        }

        Transform left_hand = Util.FindRecursively(dummy, "Weapon_L");
        if (left_hand != null)
        {
            MeleeWeaponTrail l_trail = left_hand.GetComponentInChildren<MeleeWeaponTrail>();
            if (l_trail != null)
            {
                Destroy(l_trail.gameObject);
            }
        }
    }

    public override void Despawn()
    {
        if (spawned != null)
        {
            Destroy(spawned);
            spawned = null;
            character.Despawn();
        }
    }
}
