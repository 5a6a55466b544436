using System.Collections.Generic;

/// <summary>
/// The sprites the old GUI draws, kept in layers (drawn in the order added; the sprites of a layer
/// in the order pushed). Screens add a layer when they open and remove every layer when they close.
/// </summary>
public static class SpriteCollection
{
	public static readonly List<List<Sprite>> Layers = new List<List<Sprite>>();

	public static int AddLayer()
	{
		Layers.Add(new List<Sprite>());
		return Layers.Count - 1;
	}

	public static void PushBack(int layer, Sprite sprite)
	{
		if (layer < 0 || layer >= Layers.Count || sprite == null) return;
		Layers[layer].Add(sprite);
	}

	public static void Remove(int layer, Sprite sprite)
	{
		if (layer < 0 || layer >= Layers.Count) return;
		Layers[layer].Remove(sprite);
	}

	public static void RemoveLayers()
	{
		Layers.Clear();
	}
}
