/*
 * Quest section that reopens on the last saved quest tab and despawns the camp while open,
 * respawning it on Clear. It shows only after the quest list arrives.
 */
using UnityEngine;

public class Altar : Section {
	public TabController altar_tab;
	public QuestGuide questGuide;

	public void OnQuestGuide(SDataQuest quest) {
		questGuide.Init(quest);
	}

	protected override void Init() {
		int last_quest_type = 0;
		if(SaveDataMgr.LoadUserData<int>("?tag=LASTACT", out last_quest_type)) {
			// The saved value is one-based. For example, a stored 3 selects tab index 2.
			altar_tab.StartTab = (byte)(last_quest_type - 1);
		}
		else {
			altar_tab.StartTab = 0;
		}

		CampMgr.Instance.Despawn();
		base.Init();
	}

	public override void ViewSection() {
		WebController.Instance.GetQuestList(OnGetQuest);
	}

	private void OnGetQuest<T>(T data) {
		base.ViewSection();
	}

	protected override void SetTitle() {
		CampMgr.Instance.SetTitle("QUEST");
	}

	protected override void Clear() {
		CampMgr.Instance.Respawn();
		questGuide.Close();
	}
}
