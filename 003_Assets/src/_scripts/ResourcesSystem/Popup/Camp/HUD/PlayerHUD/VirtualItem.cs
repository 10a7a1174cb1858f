using UnityEngine;
using BMNet;

//@brief HUD 아이템 버튼: 회복약이면 UsePortion command를 보낸다.
[AddComponentMenu("Game/HUD/PlayerHUD/VirtualItem")]
public class VirtualItem : VirtualSkill {
	public ItemType item = ItemType.Recovery;

	public override void Send() {
		GameMgr gm = Util.GetGameManager();
		if (gm == null || item != ItemType.Recovery || gm.Recovery <= 0) {
			return;
		}
		command = Command.UsePortion;
		base.Send();
	}
}
