/*
 * Keeps the web sprite's width and scales its height to the downloaded texture's aspect ratio.
 */
using UnityEngine;

public class NoticeWebSprite : MonoBehaviour {
	public dfWebSprite sprite;
	private void Awake() {
		sprite.DownloadComplete = OnComplete;
	}

	private void OnComplete(dfControl control, Texture texture) {
		// For example, width 200 and a 400x300 texture give a ratio of 0.5 and a height of 150.
		float ratio = sprite.Size.x / texture.width;
		sprite.Size = new Vector2(sprite.Size.x, texture.height * ratio);
	}
}
