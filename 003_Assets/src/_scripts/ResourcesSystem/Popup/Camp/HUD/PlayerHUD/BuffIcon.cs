/*
 * Registers its dfSprite with PlayerHUD at start, then removes this component.
 */
using UnityEngine;

public class BuffIcon : MonoBehaviour {
	void Start () {
		dfSprite sprite = GetComponent<dfSprite>();
		if (sprite != null) {
			PlayerHUD.Instance.SetBuffIcon(sprite);
		}
		Destroy(this);
	}
}
