// Stand-in for the Unity engine's API (Camera, Input): a plain replacement written for this
// project. Cameras use orthographic projection inside their viewport rect; input is fed by the
// host each frame (mouse, touches, named buttons and keys, axes).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public float depth;
		public int cullingMask = ~0;
		Rect m_rect = new Rect(0, 0, 1, 1);
		float m_aspect = -1;

		/// <summary>The viewport, in parts of the screen.</summary>
		public Rect rect { get { return m_rect; } set { m_rect = value; } }

		public Rect pixelRect { get { return new Rect(m_rect.x * Screen.width, m_rect.y * Screen.height, m_rect.width * Screen.width, m_rect.height * Screen.height); } }

		public float aspect
		{
			get { return m_aspect > 0 ? m_aspect : pixelRect.width / pixelRect.height; }
			set { m_aspect = value; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.tag == "MainCamera") return c;
				return null;
			}
		}

		/// <summary>The enabled cameras of active objects.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / (orthographicSize * aspect) * 0.5f + 0.5f, local.y / orthographicSize * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - 0.5f) * 2 * orthographicSize * aspect, (position.y - 0.5f) * 2 * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			v.z = nearClipPlane;
			return new Ray(ViewportToWorldPoint(v), transform.forward);
		}
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32
	}

	/// <summary>What the player does this frame, as the host sets it before each Engine.Frame.</summary>
	public static class Input
	{
		static Vector3 s_mousePosition;
		static readonly bool[] s_held = new bool[3], s_down = new bool[3];
		static Touch[] s_touches = new Touch[0];
		static readonly HashSet<string> s_buttonsDown = new HashSet<string>();
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static int touchCount { get { return s_touches.Length; } }

		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static bool GetMouseButton(int button) { return s_held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_down[button]; }
		public static bool GetButtonDown(string buttonName) { return s_buttonsDown.Contains(buttonName); }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		/// <summary>No axes are fed: the game reads them only in input modes it never takes.</summary>
		public static float GetAxis(string axisName) { return 0; }

		/// <summary>Host: moves the mouse and holds or releases its left button.</summary>
		public static void SetMouse(Vector3 position, bool held)
		{
			s_mousePosition = position;
			if (held && !s_held[0]) s_down[0] = true;
			s_held[0] = held;
		}

		/// <summary>Host: the touches of this frame.</summary>
		public static void SetTouches(params Touch[] touches) { s_touches = touches; }

		/// <summary>Host: a named button pressed this frame.</summary>
		public static void PressButton(string buttonName) { s_buttonsDown.Add(buttonName); }

		public static void PressKey(KeyCode key) { s_keysDown.Add(key); }

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) s_down[i] = false;
			s_buttonsDown.Clear();
			s_keysDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			for (int i = 0; i < 3; i++) s_held[i] = false;
			s_touches = new Touch[0];
			s_mousePosition = Vector3.zero;
		}
	}
}
