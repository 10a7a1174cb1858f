/*
 * Shows a minimap by cropping a square window out of a per-level texture around the player's
 * position, measured from the player spawner, and moves the player marker off center when that
 * window is pushed back inside the texture edge. Start caches references, loads the texture named
 * after the loaded level and calls SetStartRect, which places the window at start_pos and sets
 * half_range and error. Update uses those same values, so SetStartRect must run before the first
 * Update.
 */
using System;
using UnityEngine;

public class MinimapControl : MonoBehaviour
{
	public dfTextureSprite texture;

	public dfSprite my;

	public Vector2 start_pos = Vector2.zero;

	public float scale = 1f;

	public float range = 50f;

	private Vector2 half_size = Vector2.zero;

	/// <summary>
	/// Control units per texture unit of the crop window (texture.Width / range); it turns a
	/// clamped edge overflow into a marker offset.
	/// </summary>
	private float error;

	private float half_range;

	/// <summary>
	/// Crop space is treated as 256 units on both axes; the window is clamped to stay within
	/// 0..256.
	/// </summary>
	private readonly int texture_size = 256;

	private readonly int outsize_size = 2;

	private Transform player_transform;

	private Vector2 center_pos = Vector2.zero;

	private Vector3 spawner_pos = Vector3.zero;

	private void Start()
	{
		half_size = my.Size * 0.5f;
		PlayerSpawner playerSpawner = UnityEngine.Object.FindObjectOfType<PlayerSpawner>();
		spawner_pos = playerSpawner.transform.position;
		GameMgr gameManager = Util.GetGameManager();
		player_transform = gameManager.LocalPlayer.transform;
		texture.Texture = ResourcesMgr.LoadResource("Minimap/" + Application.loadedLevelName) as Texture2D;
		SetStartRect();
	}

	public void SetStartRect()
	{
		half_range = range * 0.5f;
		error = (float)texture.Width / range;
		center_pos = new Vector2((float)texture.Width * 0.5f, (float)texture.Height * 0.5f);
		texture.CropTexture = true;
		// Example: range 50 and start_pos (10, 128) give rect.x = -15, which is clamped to 0 and
		// leaves an x offset of -15; with texture.Width 200, error is 4, so the marker moves 60
		// units left of center.
		Rect rect = new Rect(start_pos.x - half_range, start_pos.y - half_range, range, range);
		Vector2 zero = Vector2.zero;
		if (rect.x < 0f)
		{
			zero.x = rect.x;
			rect.x = 0f;
		}
		else if (rect.xMax > (float)texture_size)
		{
			zero.x = rect.xMax - (float)texture_size;
			rect.x = (float)texture_size - range;
		}
		if (rect.y < 0f)
		{
			zero.y = 0f - rect.y;
			rect.y = 0f;
		}
		else if (rect.yMax > (float)texture_size)
		{
			zero.y = (float)texture_size - rect.yMax;
			rect.y = (float)texture_size - range;
		}
		if (zero != Vector2.zero)
		{
			zero *= error;
		}
		my.RelativePosition = center_pos + zero - half_size;
		if (texture.CropRect != rect)
		{
			texture.CropRect = rect;
		}
	}

	private void Update()
	{
		Vector3 position = player_transform.position;
		// World X and Z offsets from the spawner become the map's X and Y.
		Vector2 vector = new Vector2(position.x - spawner_pos.x, player_transform.position.z - spawner_pos.z);
		vector = new Vector2(vector.x, vector.y);
		// scale converts world units into texture units, and start_pos is where the spawner sits
		// on the texture.
		vector = vector * scale + start_pos;
		Rect rect = new Rect(vector.x - half_range, vector.y - half_range, range, range);
		Vector2 zero = Vector2.zero;
		if (rect.x < 0f)
		{
			zero.x = rect.x;
			rect.x = 0f;
		}
		else if (rect.xMax > (float)texture_size)
		{
			zero.x = rect.xMax - (float)texture_size;
			rect.x = (float)texture_size - range;
		}
		if (rect.y < 0f)
		{
			zero.y = 0f - rect.y;
			rect.y = 0f;
		}
		else if (rect.yMax > (float)texture_size)
		{
			zero.y = (float)texture_size - rect.yMax;
			rect.y = (float)texture_size - range;
		}
		if (zero != Vector2.zero)
		{
			zero *= error;
			my.RelativePosition = center_pos + zero - half_size;
		}
		else
		{
			my.RelativePosition = center_pos - half_size;
		}
		if (texture.CropRect != rect)
		{
			texture.CropRect = rect;
		}
	}
}
