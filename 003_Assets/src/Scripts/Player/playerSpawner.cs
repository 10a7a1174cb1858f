/*
 * Spawns the player character. The first Spawn builds it from a prefab chosen by the weapon's item
 * type, combines the equipment, sets it on the ground below the cached position, links its
 * PlayerController and moves this spawner's light settings onto the character. Later calls reuse
 * the same object and revive it. Despawn stores where the player stood, snapped to ground or
 * navmesh, as the next spawn point.
 */
using UnityEngine;
using BMNet;

public class PlayerSpawner : PlayerBaseSpawner
{
    public string[] start_animation;

	public override GameObject Spawn()
	{
		if(spawned == null)
		{
            SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);

            GameObject prefab = ResourcesMgr.LoadResource("Player/" + item.Type + "/Player") as GameObject;
			if(prefab != null)
            {
				// The prefab is switched off before it is instantiated, so the clone starts
				// inactive and only becomes active once it is combined and placed.
				prefab.SetActive(false);
                GameObject characterObject = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
				if(characterObject != null)
				{
	                spawned = character.Combine(true, true, characterObject, weapon, new int[] {upper, lower, head,gloves, boots});
					
					cachedSpawnedTransform = spawned.transform;
					cachedSpawnedTransform.parent = null;
					cachedSpawnedTransform.position = Util.GetGroundContact(cachedPosition);
					cachedSpawnedTransform.rotation = cachedRotation;

					spawned.SetActive(true);

                    PlayerController playerController = spawned.GetComponent<PlayerController>();
                    if (playerController != null)
                    {
                        playerController.Spawner = this;
                        playerController.LoadAdditionalData();
                    }

                    Light light = spawned.GetComponentInChildren<Light>();
                    // When the spawner has a light and lighting is on, its settings move to the
                    // character's child light and the spawner's own light is switched off;
                    // otherwise the character's light stays off.
                    if (this.light != null && GameCore.useLight)
                    {
                        light.enabled = true;
                        light.color = this.light.color;
                        light.intensity = this.light.intensity;
                        light.range = this.light.range;
                        light.renderMode = this.light.renderMode;
                        light.cullingMask = this.light.cullingMask;

                        this.light.enabled = false;
                    }
                    else
                    {
                        light.enabled = false;
                    }
				}
            }    
		}
		else
		{
			spawned.SetActive(true);

			PlayerController playerController = spawned.GetComponent<PlayerController>();
			if(playerController != null)
			{
				playerController.Revive();
			}

			cachedSpawnedTransform.parent = null;
            cachedSpawnedTransform.position = Util.GetGroundContact(cachedPosition);
			cachedSpawnedTransform.rotation = cachedRotation;
		}
		
		return spawned;
	}

    public void PlayStartAnimation()
    {
        if (start_animation != null && start_animation.Length > 0)
        {
            // start_animation is indexed by the one-based quest level, like the spawn tables; an
            // empty entry plays nothing.
            string animation = start_animation[GM.QuestLevel - 1];
            if (animation != string.Empty)
            {
                PlayerController playerController = spawned.GetComponent<PlayerController>();
                if (playerController != null)
                {
                    playerController.CharacterAnimation.PlayAnimation(animation);
                }
            }
        }
    }

    public override void Despawn()
    {
        // The ray starts 5 units above the character and reaches 20 units down, so it finds ground
        // from 5 above to 15 below. The hit raised by 1 becomes the next spawn point: a character
        // at y 3 over ground at y 0 gives y 1.
        Vector3 action_origin = cachedSpawnedTransform.position;
        action_origin.y += 5.0f;

        RaycastHit hit;
        
        int layerMask = 1 << LayerMask.NameToLayer("ground");
        if(Physics.Raycast(action_origin, -Vector3.up, out hit, 20.0f, layerMask))
        {
            Vector3 action_end = hit.point;
            action_end.y += 1.0f;

            cachedPosition = action_end;
        }
        else//ground 못 찾았으면 raycast 해서 navnesh position 구함. 어짜피 navmesh 위에서만 이동하므로.
        {
            layerMask = 1 << NavMesh.GetNavMeshLayerFromName("Default");
            // The navmesh is sampled at height 0 within 100 units; if neither search hits,
            // cachedPosition keeps its old value.
            action_origin.y = 0;
            NavMeshHit nav_hit;
            if(NavMesh.SamplePosition(action_origin, out nav_hit, 100.0f, layerMask))
            {
                Vector3 action_end = nav_hit.position;
                action_end.y += 1.0f;

                cachedPosition = action_end;
            }
        }

        // The spawner moves to the new point and keeps the character's facing, so the next Spawn
        // restores both.
        transform.position = cachedPosition;
        cachedRotation = cachedSpawnedTransform.rotation;

        base.Despawn();
	}
}
