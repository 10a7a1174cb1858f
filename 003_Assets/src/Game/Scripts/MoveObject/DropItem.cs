/*
 * Holds the items of one drop. Either Init copies the data and starts the idle particle. PickUp is
 * accepted only in the Play state: it swaps the particles, passes the items to the game manager,
 * and plays "Item_Get2" if any item has grade 14 or above, otherwise "Item_Get". It then disables
 * the collider and destroys the object after one second.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class DropItem : MonoBehaviour
{
	List<ItemData> items = null;		// 드랍아이템리스트
	public ParticleSystem idle_particle;
	public ParticleSystem pick_particle;
	GameMgr gm = null;

	readonly string pick_sound = "Item_Get";
	readonly string epick_sound = "Item_Get2";

	enum State
	{
		None,
		Play,
		Pick
	}
	State state;

	void Awake()
	{
		gm = Util.GetGameManager();
	}

	public void Init(List<ItemData> drops_data)
	{
		items = new List<ItemData>();
		items.AddRange(drops_data);

		Play();
	}

	public void Init(ItemData drop_data)
	{
		items = new List<ItemData>();
		items.Add(drop_data);

		Play();
	}

	public void Play()
	{
		state = State.Play;

		idle_particle.Play(true);
	}

	public void PickUp()
	{
		// A second PickUp, or one before Init, finds a state other than Play and does nothing.
		if (state == State.Play)
		{
			state = State.Pick;

			idle_particle.Clear(true);
			idle_particle.Stop(true);
			pick_particle.Play(true);

			gm.PickUp(items);

			bool isEpic = false;
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				ItemData info = items[i];
				SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(info.item_index);

				// The scan stops at the first qualifying item.
				if (item.Grade >= 14)
				{
					isEpic = true;
					break;
				}
			}

			if (isEpic)
				AudioController.Play(epick_sound);
			else
				AudioController.Play(pick_sound);

			End();
		}
	}

	void End()
	{
		collider.enabled = false;

		Destroy(gameObject, 1.0f);
	}
}
