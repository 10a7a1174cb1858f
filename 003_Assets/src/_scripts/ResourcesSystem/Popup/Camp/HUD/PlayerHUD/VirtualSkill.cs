/*
 * A HUD button that, on a dfGUI click, sends its command to the local player along with the
 * on-screen stick's direction, unless there is no player or the HUD reports the command still on
 * cooldown.
 */
using UnityEngine;

//@brief HUD 스킬 버튼: 누르면 플레이어에게 스틱 방향과 command를 보낸다.
[AddComponentMenu("Game/HUD/PlayerHUD/VirtualSkill")]
public class VirtualSkill : MonoBehaviour {
	public Command command = Command.None;

	void Awake() {
		dfControl control = GetComponent<dfControl>();
		if (control != null) {
			control.Click += OnClick;
		}
	}

	void OnClick(dfControl sender, dfMouseEventArgs args) {
		Send();
	}

	public virtual void Send() {
		GameMgr gm = Util.GetGameManager();
		if (gm == null || gm.LocalPlayer == null) {
			return;
		}
		if (PlayerHUD.Instance != null && PlayerHUD.Instance.CheckCooltime(command) == false) {
			return;
		}
		// With no stick in the scene, the command goes with a zero direction.
		VirtualStick stick = FindObjectOfType<VirtualStick>();
		gm.LocalPlayer.SetCommand(stick != null ? stick.direction : Vector2.zero, command);
	}
}
