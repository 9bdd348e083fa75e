// Stand-in for the Unity engine's API (renderers, materials, textures, meshes, particles, text
// meshes, immediate-mode GUI, gizmos, audio): a plain replacement written for this project. Nothing
// is drawn or heard; each keeps what is set on it, text shown is readable by the host, and
// GUI.Button is hit-tested against the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 1;
		public int height = 1;
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset;

		public Color GetColor(string propertyName) { return m_colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Texture GetTexture(string propertyName) { return m_textures.TryGetValue(propertyName, out Texture t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class TrailRenderer : Renderer
	{
		public float startWidth = 1;
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void SetTriangleStrip(int[] triangles, int submesh) { this.triangles = triangles; }

		public void RecalculateBounds() { }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIStyle
	{
	}

	/// <summary>Immediate-mode GUI: what OnGUI shows this frame is kept in GUI.shown.</summary>
	public static class GUI
	{
		static readonly List<string> s_shown = new List<string>();

		/// <summary>The labels and button captions drawn in the last frame.</summary>
		public static string[] shown { get { return s_shown.ToArray(); } }

		static readonly Dictionary<string, Rect> s_buttons = new Dictionary<string, Rect>();

		/// <summary>Host: where the button with this caption was drawn in the last frame.</summary>
		public static bool FindButton(string text, out Rect position) { return s_buttons.TryGetValue(text, out position); }

		internal static void BeginFrame()
		{
			s_shown.Clear();
			s_buttons.Clear();
		}

		public static void Label(Rect position, string text) { s_shown.Add(text); }

		public static void Label(Rect position, string text, GUIStyle style) { s_shown.Add(text); }

		public static void DrawTexture(Rect position, Texture image) { }

		/// <summary>True when the mouse goes down inside the button this frame. GUI rects count y
		/// from the top of the screen.</summary>
		public static bool Button(Rect position, string text)
		{
			s_shown.Add("[" + text + "]");
			s_buttons[text] = position;
			Vector3 m = Input.mousePosition;
			return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}

	/// <summary>Plays nothing; it keeps its settings and knows what it is playing and for how long.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool mute;
		[System.NonSerialized] bool m_playing;
		[System.NonSerialized] float m_startTime;
		[System.NonSerialized] public AudioClip lastOneShot;

		public bool isPlaying
		{
			get { return m_playing && clip != null && (loop || time < clip.length); }
		}

		public float time
		{
			get { return m_playing ? (Time.realtimeSinceStartup - m_startTime) * pitch : 0; }
			set { m_startTime = Time.realtimeSinceStartup - value / (pitch == 0 ? 1 : pitch); }
		}

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.realtimeSinceStartup;
		}

		public void Stop() { m_playing = false; }

		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
	}
}
