/*
 * Runs a rune-stone pickup that grants one buff. Init picks one of the quest's four buffs at
 * random. OnPicked charges bones, applies the buff to the local player, kills the child rune stone
 * and reports the use to the server. Spawn creates nothing; the rune stone is an existing child
 * registered in Start.
 */
using UnityEngine;
using BMNet;

public class BuffSpawner : Spawner
{
    private PickerSpawnedController runeStone;
	private SecureSDataSkill buff;
	
	private void Start()
	{
		runeStone = GetComponentInChildren<PickerSpawnedController>();
        runeStone.Spawner = this;
	}

    public override void Init()
    {
        if (GameCore.IsInitialized)
        {
            // The int overload excludes the upper bound, so buff_index is 1 to 4, one per case
            // below.
            int buff_index = UnityEngine.Random.Range(1, 5);
            switch (buff_index) 
			{
                case 1: buff = SystemDataMgr.Instance.PlayerSkillMgr.Find(GameMgr.quest_data.Buff1, 999); break;
                case 2: buff = SystemDataMgr.Instance.PlayerSkillMgr.Find(GameMgr.quest_data.Buff2, 999); break;
                case 3: buff = SystemDataMgr.Instance.PlayerSkillMgr.Find(GameMgr.quest_data.Buff3, 999); break;
                case 4: buff = SystemDataMgr.Instance.PlayerSkillMgr.Find(GameMgr.quest_data.Buff4, 999); break;
			}

            ///1~4중에 하나 골라서 값을 넣어놓고 대기중이다. 
        }

        // Init ends in State.None, the only state the charged path of OnPicked accepts.
        SetState(State.None);
    }

    public override GameObject Spawn()
    {
        return null;
    }

    public override void OnDie()
    {
        Picker parent = GetComponentInParent<Picker>();
        parent.End();
    }

    public override void OnEnd()
    {
        gameObject.SetActive(false);
    }

    public void VisiblePickerBone()
    {
        PlayerHUD.Instance.VisibleBuffBone();
    }

    public void OnPicked()
    {
        if (GameCore.IsInitialized)
        {
            // The bone check comes before the state checks, so a short balance shows the toast
            // even after the buff was taken.
            if (Player.Instance.Bone >= SystemDataMgr.Instance.ItemMgr.Find(96000).BuyPrice)
            {
                if (curState != State.None) return;
                if (GM != null && GM.CurProcess != GameMgr.GameProcess.Play) return;

                GM.LocalPlayer.SetBuff(buff);
                GM.LocalPlayer.ResetAbility();
                GM.Recorder.OnBuff();

                if (runeStone != null)
                {
                    runeStone.HP.KillMySelf(false);
                }

                SetState(State.End);

                //버프 사용을 서버에 전송 
                if( GameCore.IsInitialized )
                {
                    WebController.Instance.UseConsumable(BMNet.ItemType.Buff, TradeType.ETC_COST, null);
                }
            }
            else
            {
                PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
            }
        }
        else 
        {
            // Without GameCore initialized, the buff is applied with no cost, no state change and
            // no server report.
            GM.LocalPlayer.SetBuff(buff);
            GM.LocalPlayer.ResetAbility();

            if (runeStone != null)
            {
                runeStone.HP.KillMySelf(false);
            }
        }
    }
}
