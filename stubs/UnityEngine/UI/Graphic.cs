// Part of the engine stand-in: uGUI's Graphic, MaskableGraphic and the CanvasRenderer they draw through.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>Holds the colour multiplier a Graphic is drawn with; CrossFadeAlpha changes its alpha.</summary>
	public sealed class CanvasRenderer : Component
	{
		Color color = Color.white;

		public float GetAlpha() { return color.a; }
		public void SetAlpha(float alpha) { color.a = alpha; }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		Coroutine fade;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer r = GetComponent<CanvasRenderer>();
				if (r == null) r = gameObject.AddComponent<CanvasRenderer>();
				return r;
			}
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>Fades the canvas renderer's alpha to <paramref name="alpha"/> over frames, as Unity's tween runner does.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CanvasRenderer r = canvasRenderer;
			float from = r.GetAlpha();
			if (fade != null) { StopCoroutine(fade); fade = null; }
			if (from == alpha) return;
			// An inactive object cannot run the tween, so the end value applies at once.
			if (!gameObject.activeInHierarchy || duration <= 0f) { r.SetAlpha(alpha); return; }
			fade = StartCoroutine(Fade(r, from, alpha, duration, ignoreTimeScale));
		}

		IEnumerator Fade(CanvasRenderer r, float from, float to, float duration, bool ignoreTimeScale)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				r.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
				yield return null;
			}
			r.SetAlpha(to);
			fade = null;
		}

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
