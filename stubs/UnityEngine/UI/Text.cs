// Part of the engine stand-in: uGUI's Text, Image and RawImage (what they show is kept, nothing is drawn).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;

		public Text() { color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
	}

	public class Image : MaskableGraphic
	{
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

		/// <summary>Sizes the rect to the texture's pixel size.</summary>
		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (m_Texture == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
		}
	}
}
