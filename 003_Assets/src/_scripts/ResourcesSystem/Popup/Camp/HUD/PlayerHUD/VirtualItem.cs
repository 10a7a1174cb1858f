using UnityEngine;
using BMNet;

//@brief HUD 아이템 버튼: 회복약이면 UsePortion command를 보낸다.
[AddComponentMenu("Game/HUD/PlayerHUD/VirtualItem")]
public class VirtualItem : MonoBehaviour {
	public ItemType item = ItemType.Recovery;

	void Awake() {
		dfControl control = GetComponent<dfControl>();
		if (control != null) {
			control.Click += OnClick;
		}
	}

	void OnClick(dfControl sender, dfMouseEventArgs args) {
		Send();
	}

	public void Send() {
		GameMgr gm = Util.GetGameManager();
		if (gm == null || gm.LocalPlayer == null || item != ItemType.Recovery) {
			return;
		}
		if (gm.Recovery <= 0) {
			return;
		}
		if (PlayerHUD.Instance != null && PlayerHUD.Instance.CheckCooltime(Command.UsePortion) == false) {
			return;
		}
		gm.LocalPlayer.SetCommand(Vector3.zero, Command.UsePortion);
	}
}
