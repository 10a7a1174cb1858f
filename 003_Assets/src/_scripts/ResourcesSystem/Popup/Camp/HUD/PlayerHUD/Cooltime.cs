/*
 * Drives a radial cooldown overlay for one command. Play starts a countdown and Update shrinks it
 * each frame. End hides the overlay, turns its own Update off and re-enables the button. Check
 * reports whether the countdown is over.
 */
using UnityEngine;

[AddComponentMenu("Game/HUD/PlayerHUD/Cooltime")]
public class Cooltime : MonoBehaviour {
	public dfRadialSprite sprite;
	public dfButton button;

	public Command command = Command.None;

	private float coolTime;
	private float remainTime;

	protected virtual void Start() {
		PlayerHUD.Instance.SetCooltime(command, this);
		sprite.IsVisible = false;
		if (button != null) {
			button.IsInteractive = true;
		}
	}

	public void Reset() {
		coolTime = 0f;
		remainTime = 0f;
		End();
	}

	public void Play(float time) {
		enabled = true;
		coolTime = time;
		remainTime = time;
		if (button != null) {
			button.IsEnabled = false;
		}
		sprite.IsVisible = true;
		sprite.FillAmount = 1f;
	}

	void Update() {
		remainTime -= Time.deltaTime;
		// Clamping to zero before End keeps the last fill at 0 and lets Check pass.
		if (remainTime < 0) {
			remainTime = 0;
			End();
		}
		// The fill runs from 1 down to 0; for example, after Play(4) and 1 second it is 3/4 =
		// 0.75.
		sprite.FillAmount = remainTime / coolTime;
	}

	public bool Check() {
		if (remainTime > 0) {
			return false;
		}
		return true;
	}

	void End() {
		enabled = false;
		if (button != null) {
			button.IsEnabled = true;
		}
		sprite.IsVisible = false;
	}
}
