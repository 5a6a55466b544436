using UnityEngine;

/// <summary>
/// The old HUD's edge pointer for one enemy: while the enemy is off screen, a sprite at the screen
/// edge nearest to it, using the up, down, left or right arrow graphic that points its way, fading
/// out with distance from the player; hidden while the enemy is on screen or gone.
/// </summary>
public class HUDPointer
{
	const float MaxSqrDistance = 5400f;

	readonly int layer;
	readonly Transform target;
	readonly Transform player;
	readonly Rect up, down, left, right;
	readonly Sprite sprite;

	public HUDPointer(int layer, Material mat, Transform target, Transform player, Rect up, Rect down, Rect left, Rect right)
	{
		this.layer = layer;
		this.target = target;
		this.player = player;
		this.up = up;
		this.down = down;
		this.left = left;
		this.right = right;
		sprite = new Sprite(mat);
		sprite.TexturePosition = new Rect(up);
		sprite.Alpha = 0f;
		SpriteCollection.PushBack(layer, sprite);
	}

	public void UpdatePosition()
	{
		Camera cam = Camera.main;
		if (target == null || player == null || cam == null) { sprite.Alpha = 0f; return; }

		float w = Screen.width, h = Screen.height;
		Vector3 pos = cam.WorldToScreenPoint(target.position);
		if (pos.x >= 0f && pos.x <= w && pos.y >= 0f && pos.y <= h) { sprite.Alpha = 0f; return; }

		// Screen y grows upward here and downward in sprite space.
		float dx = pos.x - w * 0.5f, dy = pos.y - h * 0.5f;
		Rect tex = Mathf.Abs(dx) * h > Mathf.Abs(dy) * w ? (dx > 0f ? right : left) : (dy > 0f ? up : down);
		float sw = tex.width * GUIAtlas.AspectMod.x, sh = tex.height * GUIAtlas.AspectMod.y;
		float x = Mathf.Clamp(pos.x - sw * 0.5f, 0f, w - sw);
		float y = Mathf.Clamp((h - pos.y) - sh * 0.5f, 0f, h - sh);
		sprite.TexturePosition = new Rect(tex);
		sprite.ScreenPosition = new Rect(x, y, sw, sh);
		sprite.Alpha = Mathf.Clamp01(1f - (player.position - target.position).sqrMagnitude / MaxSqrDistance);
	}

	public void Clear()
	{
		SpriteCollection.Remove(layer, sprite);
	}
}
