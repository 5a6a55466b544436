// Part of the engine stand-in: rendering assets and components (Texture, Texture2D, Shader, Material, Renderer family) and legacy Animation; state is kept, nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int texWidth, texHeight;
		protected internal Texture() { }
		public virtual int width { get { return texWidth; } set { texWidth = value; } }
		public virtual int height { get { return texHeight; } set { texHeight = value; } }
	}

	public class Texture2D : Texture
	{
		internal Texture2D() { }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
		Shader() { }

		/// <summary>The shader of that name; the same object each time, so shaders compare by name.</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (known)
			{
				Shader s;
				if (!known.TryGetValue(name, out s)) known[name] = s = new Shader { name = name };
				return s;
			}
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (source == null) return;
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Shader shader { get; set; }

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		Material shared;
		bool ownsInstance;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		public Material sharedMaterial { get { return shared; } set { shared = value; ownsInstance = false; } }

		/// <summary>Reading gives this renderer its own copy of the material (once), as Unity does.</summary>
		public Material material
		{
			get
			{
				if (shared != null && !ownsInstance)
				{
					shared = new Material(shared) { name = shared.name + " (Instance)" };
					ownsInstance = true;
				}
				return shared;
			}
			set { shared = value; ownsInstance = false; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float time { get; set; } = 5f;
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name) { this.name = name; }
		public string name { get; private set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
	}

	/// <summary>
	/// Legacy animation player. There are no clip files, so a state exists for every name asked for; playing it
	/// makes it the current state (CrossFade switches at once).
	/// </summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState current;

		public AnimationState this[string name] { get { return State(name); } }

		public bool IsPlaying(string name) { return current != null && current.name == name; }

		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			if (current != null && current != s) { current.enabled = false; current.weight = 0f; }
			s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
			current = s;
			return true;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState s = State(animation);
			if (current == s) return;
			Play(animation);
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }

		AnimationState State(string name)
		{
			name = name ?? "";
			AnimationState s;
			if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState(name);
			return s;
		}
	}
}
