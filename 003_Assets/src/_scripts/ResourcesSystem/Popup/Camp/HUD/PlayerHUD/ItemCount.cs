/*
 * Registers its count label with PlayerHUD as the portion label, then removes itself.
 */
using UnityEngine;

[AddComponentMenu("Game/HUD/PlayerHUD/ItemCount")]
public class ItemCount : MonoBehaviour {
	public dfLabel count;

	// Use this for initialization
	void Start () {
		PlayerHUD.Instance.SetPortionLabel(count);
		Destroy(this);
	}
}
