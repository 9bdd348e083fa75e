using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine host's part: loads a scene, runs frames on simulated time, feeds the player's
/// input and reports what the player would see (texts shown, log lines, scene loads).
/// </summary>
public class Host
{
	public const float FrameTime = 1.0f / 60;

	readonly Action<string> m_print;
	readonly Dictionary<int, string> m_printedTexts = new Dictionary<int, string>();
	readonly HashSet<int> m_changedTexts = new HashSet<int>();
	string m_guiText = "";

	public Host(Action<string> print)
	{
		m_print = print;
		Application.RegisterLogCallback((message, stack, type) =>
			m_print((type == LogType.Log ? "log: " : type.ToString().ToLowerInvariant() + ": ") + message));
		Engine.onLevelLoaded = level => m_print("scene: " + level);
	}

	public void Load(string scene)
	{
		Application.LoadLevel(scene);
		Frame();
		Report();
	}

	/// <summary>Runs one frame and reports what changed on screen.</summary>
	public void Frame()
	{
		Engine.Frame(FrameTime);
		foreach (GameObject go in Engine.SceneObjects())
		{
			string text = Shown(go), printed;
			// A text that goes out of sight and comes back is seen anew.
			if (text == null) m_printedTexts.Remove(go.GetInstanceID());
			if (text == null || m_printedTexts.TryGetValue(go.GetInstanceID(), out printed) && printed == text) continue;
			m_changedTexts.Add(go.GetInstanceID());
			m_printedTexts[go.GetInstanceID()] = text;
		}
		string gui = string.Join(" ", GUI.shown);
		if (gui != m_guiText && gui.Length > 0) m_print("gui: " + gui);
		m_guiText = gui;
	}

	/// <summary>Prints the texts that changed since the last report and are still shown, each
	/// with its latest value.</summary>
	public void Report()
	{
		foreach (GameObject go in Engine.SceneObjects())
		{
			string text = Shown(go);
			if (text != null && m_changedTexts.Contains(go.GetInstanceID())) m_print("text: " + go.name + ": " + text);
		}
		m_changedTexts.Clear();
	}

	/// <summary>The text an active object shows, or null; text scaled to nothing is not seen.</summary>
	public static string Shown(GameObject go)
	{
		if (!go.active) return null;
		Vector3 scale = go.transform.lossyScale;
		if (scale.x == 0 || scale.y == 0 || scale.z == 0) return null;
		SpriteText sprite = go.GetComponent<SpriteText>();
		TextMesh mesh = go.GetComponent<TextMesh>();
		string text = sprite ? sprite.Text : mesh ? mesh.text : null;
		return string.IsNullOrEmpty(text) ? null : text;
	}

	public void Wait(float seconds)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
		for (int i = 0; i < frames; i++) Frame();
	}

	/// <summary>The text the named object shows now, or null.</summary>
	public static string TextOf(string name)
	{
		GameObject go = Find(name);
		return go ? Shown(go) : null;
	}

	/// <summary>Every text shown now, GUI labels included.</summary>
	public static List<string> Texts()
	{
		List<string> list = new List<string>();
		foreach (GameObject go in Engine.SceneObjects())
		{
			string text = Shown(go);
			if (text != null) list.Add(text);
		}
		list.AddRange(GUI.shown);
		return list;
	}

	public static GameObject Find(string name)
	{
		foreach (GameObject go in Engine.SceneObjects())
			if (go.active && go.name == name) return go;
		return null;
	}

	/// <summary>Where the object is on screen, seen by the front-most camera that draws its layer.</summary>
	public static bool ScreenPoint(GameObject go, out Vector3 point)
	{
		Camera best = null;
		point = Vector3.zero;
		foreach (Camera cam in Camera.allCameras)
		{
			if ((cam.cullingMask & (1 << go.layer)) == 0 || (best && best.depth >= cam.depth)) continue;
			Vector3 p = cam.WorldToScreenPoint(go.transform.position);
			if (p.z < 0 || !cam.pixelRect.Contains(new Vector2(p.x, p.y))) continue;
			best = cam;
			point = new Vector3(p.x, p.y, 0);
		}
		return best;
	}

	/// <summary>Presses and releases on the named object, as a finger would, or else on the GUI
	/// button with that caption.</summary>
	public bool Tap(string name)
	{
		GameObject go = Find(name);
		Vector3 point;
		Rect button;
		if (go && ScreenPoint(go, out point)) TapAt(point);
		else if (GUI.FindButton(name, out button)) TapAt(new Vector3(button.x + button.width / 2, Screen.height - button.y - button.height / 2, 0));
		else
		{
			m_print("no object to tap: " + name);
			return false;
		}
		return true;
	}

	public void TapAt(Vector3 point)
	{
		Input.SetMouse(point, true);
		Input.SetTouches(new Touch { fingerId = 0, position = point, phase = TouchPhase.Began });
		Frame();
		Input.SetMouse(point, false);
		Input.SetTouches();
		Frame();
	}

	/// <summary>A named button (Pause, Launch, Back, Restart, Reverse) or the Escape key.</summary>
	public void Key(string button)
	{
		if (button == "Escape") Input.PressKey(KeyCode.Escape);
		else Input.PressButton(button);
		Frame();
	}

	/// <summary>Two fingers down for a moment, then lifted.</summary>
	public void Touch2()
	{
		Vector2 c = new Vector2(Screen.width / 2, Screen.height / 2);
		Input.SetTouches(new Touch { fingerId = 0, position = c - new Vector2(50, 0) }, new Touch { fingerId = 1, position = c + new Vector2(50, 0) });
		Frame();
		Input.SetTouches();
		Frame();
	}

	/// <summary>Two fingers moving apart (or together, for a negative distance) by d pixels over ten frames.</summary>
	public void Pinch(float d)
	{
		Vector2 c = new Vector2(Screen.width / 2, Screen.height / 2);
		for (int i = 0; i < 10; i++)
		{
			float half = 50 + Mathf.Max(0, -d) / 2 + d * i / 20;
			Vector2 step = new Vector2(d / 20, 0);
			Input.SetTouches(new Touch { fingerId = 0, position = c - new Vector2(half, 0), deltaPosition = Vector2.zero - step, phase = TouchPhase.Moved },
				new Touch { fingerId = 1, position = c + new Vector2(half, 0), deltaPosition = step, phase = TouchPhase.Moved });
			Frame();
		}
		Input.SetTouches();
		Frame();
	}

	/// <summary>Drags a finger from one screen point to another over ten frames, then lifts it.</summary>
	public void Drag(Vector3 from, Vector3 to)
	{
		for (int i = 0; i <= 10; i++)
		{
			Vector3 p = Vector3.Lerp(from, to, i / 10.0f);
			Input.SetMouse(p, true);
			Input.SetTouches(new Touch { fingerId = 0, position = p, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			Frame();
		}
		Input.SetMouse(to, false);
		Input.SetTouches();
		Frame();
	}

	/// <summary>"X1 Y1 X2 Y2": drags between two screen points, in pixels from the bottom left.</summary>
	bool Drag(string points)
	{
		string[] p = points.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float[] v = new float[4];
		if (p.Length != 4) return false;
		for (int i = 0; i < 4; i++)
			if (!float.TryParse(p[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
		Drag(new Vector3(v[0], v[1], 0), new Vector3(v[2], v[3], 0));
		return true;
	}

	public void Show()
	{
		foreach (GameObject go in Engine.SceneObjects())
		{
			if (!go.active) continue;
			Vector3 p = go.transform.position;
			Camera cam = go.GetComponent<Camera>();
			m_print(string.Format(CultureInfo.InvariantCulture, "object: {0} ({1:0.##}, {2:0.##}, {3:0.##}){4}", go.name, p.x, p.y, p.z,
				cam ? string.Format(CultureInfo.InvariantCulture, " camera size {0:0.##} view height {2:0.###}{1}", cam.orthographicSize, cam.enabled ? "" : " off", cam.rect.height) : ""));
		}
	}

	/// <summary>What the player hears: each playing source with its clip, volume and pitch, and
	/// the last one-shot each source played.</summary>
	public void Sound()
	{
		foreach (GameObject go in Engine.SceneObjects())
		{
			if (!go.active) continue;
			foreach (AudioSource a in go.GetComponents<AudioSource>())
			{
				if (a.isPlaying)
					m_print(string.Format(CultureInfo.InvariantCulture, "sound: {0} plays {1} volume {2:0.##} pitch {3:0.##}{4}", go.name, a.clip.name, a.volume, a.pitch, a.mute ? " muted" : ""));
				if (a.lastOneShot != null) m_print("sound: " + go.name + " last one-shot " + a.lastOneShot.name);
			}
		}
	}

	public void Prefs()
	{
		if (!File.Exists(PlayerPrefs.path)) return;
		foreach (string line in File.ReadAllLines(PlayerPrefs.path))
		{
			string[] parts = line.Split('\t');
			if (parts.Length == 3) m_print("pref: " + parts[1] + " = " + parts[2]);
		}
	}

	/// <summary>Runs one command line; what it cannot do is reported, not thrown.</summary>
	public void Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		float number;
		bool isNumber = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		switch (words[0])
		{
			case "tap": Tap(arg); break;
			case "key": Key(arg); break;
			case "touch2": Touch2(); break;
			case "pinch" when isNumber: Pinch(number); break;
			case "drag": if (!Drag(arg)) m_print("unknown command: " + line.Trim()); break;
			case "wait" when isNumber: Wait(number); break;
			case "show": Show(); break;
			case "prefs": Prefs(); break;
			case "sound": Sound(); break;
			default: m_print("unknown command: " + line.Trim()); break;
		}
		Report();
	}
}
