/*
 * Creates one sprite per slice key found in the table, registers each on the given layer, and lays
 * them out whenever the size or centre changes. SetSize and SetPosition each store their value and
 * rerun Layout, so either may come first. Until both are set, the panel lays out around a zero
 * size or a zero centre. Alpha is tracked alongside the sprites so AnimateAlpha can start from the
 * last value set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A nine-slice panel of the old sprite GUI: nine sprites cut from an atlas by a slice table
/// (keys "TL","TC","TR","CL","CC","CR","BL","BC","BR"), stretched to a size and centred on a
/// position; corners keep their atlas size (times GUIAtlas.AspectMod), edges and centre stretch.
/// </summary>
public class GUIPanel
{
	static readonly string[] Keys = { "TL", "TC", "TR", "CL", "CC", "CR", "BL", "BC", "BR" };

	readonly Dictionary<string, Sprite> slices = new Dictionary<string, Sprite>();
	Vector2 size;
	Vector2 center;
	float alpha = 1f;

	public GUIPanel(int layer, Material mat, Dictionary<string, Rect> slice)
	{
		foreach (string key in Keys)
		{
			// A key missing from the table is skipped, and Layout and the corner sizes then treat
			// that piece as absent.
			if (!slice.ContainsKey(key)) continue;
			Sprite s = new Sprite(mat);
			s.TexturePosition = new Rect(slice[key]);
			// Sprites are pushed onto the layer in key order, TL first and BR last.
			SpriteCollection.PushBack(layer, s);
			slices[key] = s;
		}
	}

	public void SetSize(Vector2 newSize)
	{
		size = newSize;
		Layout();
	}

	public void SetPosition(Vector2 newCenter)
	{
		center = newCenter;
		Layout();
	}

	public void SetAlpha(float value)
	{
		alpha = value;
		foreach (Sprite s in slices.Values) s.Alpha = value;
	}

	public void AnimateAlpha(float to, float duration, SelrolinGUIInterpolation.InterpolationTypes type)
	{
		foreach (Sprite s in slices.Values)
			SelrolinGUIInterpolation.InterpolateGUI(s, SelrolinGUIInterpolation.ModTypes.ALPHA, type, new Vector3(alpha, 0f, 0f), new Vector3(to, 0f, 0f), duration);
		// Alpha takes the target at once, not when the animation ends, so a second AnimateAlpha
		// starts from the first one's target.
		alpha = to;
	}

	float CornerW(string key) { return slices.ContainsKey(key) ? slices[key].TexturePosition.width * GUIAtlas.AspectMod.x : 0f; }
	float CornerH(string key) { return slices.ContainsKey(key) ? slices[key].TexturePosition.height * GUIAtlas.AspectMod.y : 0f; }

	void Layout()
	{
		// Each border is capped at half the panel, so a panel narrower than its corners has no
		// stretched middle. Corners 16 wide at AspectMod.x 2 give 32, and a 40-wide panel gets
		// left and right of 20 each and a middle width of 0.
		float left = Mathf.Min(CornerW("TL"), size.x * 0.5f), right = Mathf.Min(CornerW("TR"), size.x * 0.5f);
		// Row heights come from TL and BL only, and the other pieces of each row reuse them.
		float top = Mathf.Min(CornerH("TL"), size.y * 0.5f), bottom = Mathf.Min(CornerH("BL"), size.y * 0.5f);
		float x0 = center.x - size.x * 0.5f, y0 = center.y - size.y * 0.5f;
		float[] xs = { x0, x0 + left, x0 + size.x - right };
		float[] ws = { left, size.x - left - right, right };
		float[] ys = { y0, y0 + top, y0 + size.y - bottom };
		float[] hs = { top, size.y - top - bottom, bottom };
		for (int i = 0; i < Keys.Length; i++)
		{
			Sprite s;
			if (!slices.TryGetValue(Keys[i], out s)) continue;
			// Keys are row-major, so i % 3 picks the column and i / 3 the row; CR, at index 5,
			// gets xs[2] and ys[1].
			s.ScreenPosition = new Rect(xs[i % 3], ys[i / 3], ws[i % 3], hs[i / 3]);
		}
	}
}
