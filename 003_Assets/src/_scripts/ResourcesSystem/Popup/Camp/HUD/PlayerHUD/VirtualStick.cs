/*
 * A HUD stick that, while pressed, turns the pointer's offset from the control's centre into a
 * direction and sends it with Run, then sends None with a zero direction on release.
 */
using UnityEngine;

//@brief HUD 스틱: 누르거나 움직이면 스틱 방향을, 떼면 Command.None을 플레이어에게 보낸다.
[AddComponentMenu("Game/HUD/PlayerHUD/VirtualStick")]
public class VirtualStick : MonoBehaviour {
	public Vector2 direction = Vector2.zero;

	bool held;

	void Awake() {
		dfControl control = GetComponent<dfControl>();
		if (control != null) {
			control.MouseDown += OnMouseDown;
			control.MouseMove += OnMouseMove;
			control.MouseUp += OnMouseUp;
		}
	}

	void OnMouseDown(dfControl control, dfMouseEventArgs args) {
		held = true;
		OnMouseMove(control, args);
	}

	void OnMouseMove(dfControl control, dfMouseEventArgs args) {
		if (!held) {
			return;
		}
		Vector3 pos = control.GetAbsolutePosition();
		// With the control at absolute (100,200), size 80x80, and the pointer at (150,220): x =
		// 150-100-40 = 10 and y = 200+40-220 = 20, so the direction is (10,20).
		direction = new Vector2(args.Position.x - pos.x - control.Width / 2f, pos.y + control.Height / 2f - args.Position.y);
		Send(Command.Run);
	}

	void OnMouseUp(dfControl control, dfMouseEventArgs args) {
		held = false;
		direction = Vector2.zero;
		Send(Command.None);
	}

	void Send(Command command) {
		GameMgr gm = Util.GetGameManager();
		if (gm == null || gm.LocalPlayer == null) {
			return;
		}
		gm.LocalPlayer.SetCommand(direction, command);
	}
}
