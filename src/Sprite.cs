using UnityEngine;

/// <summary>
/// One quad of the old sprite GUI: a rectangle cut from a texture atlas (TexturePosition, in atlas
/// pixels) drawn at a rectangle of the screen (ScreenPosition), with its own alpha and scale.
/// Declared in the global namespace so that it, not UnityEngine.Sprite, is the Sprite the old
/// screens name. SpriteCollection keeps the sprites to draw, layer by layer.
/// </summary>
public class Sprite
{
	public Material Material;
	public Rect TexturePosition;
	public Rect ScreenPosition;
	public float Alpha = 1f;
	public float Scale = 1f;

	public Sprite(Material mat)
	{
		Material = mat;
	}
}
