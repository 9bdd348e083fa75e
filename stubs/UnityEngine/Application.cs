// Stand-in for the Unity engine's API (Application, Debug, PlayerPrefs, Screen, attributes): a
// plain replacement written for this project. Scenes are built by the builders the host registers
// with Engine.RegisterScene; PlayerPrefs live in a file named by the PLAYER_PREFS setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android
	}

	public enum LogType
	{
		Error, Assert, Warning, Log, Exception
	}

	/// <summary>An asynchronous scene load; it takes LoadTime seconds of real time.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal const float LoadTime = 1;
		public bool isDone { get { return Application.loadedLevelName == m_level; } }
		public float progress { get { return isDone ? 1 : Mathf.Clamp01((Time.realtimeSinceStartup - m_start) / LoadTime); } }
		internal string m_level;
		internal float m_start;
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string m_loadedLevelName = "";
		internal static readonly List<LogCallback> s_logCallbacks = new List<LogCallback>();

		public static string loadedLevelName { get { return m_loadedLevelName; } }
		/// <summary>
		/// This always answers true here, unlike Unity, where it is false in the editor outside
		/// play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		/// <summary>The game runs as its Android build would.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>Ends the current scene at the end of the frame and builds the named one.</summary>
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation operation = new AsyncOperation { m_level = levelName, m_start = Time.realtimeSinceStartup };
			Engine.RequestLoadAsync(operation);
			return operation;
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_logCallbacks.Clear();
			if (handler != null) s_logCallbacks.Add(handler);
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Log messages go only to the registered callback, with an empty stack trace; Unity also
		/// writes them to its own log.
		/// </summary>
		static void Send(object message, LogType type)
		{
			foreach (Application.LogCallback callback in Application.s_logCallbacks.ToArray())
				callback(message == null ? "Null" : message.ToString(), "", type);
		}

		public static void Log(object message) { Send(message, LogType.Log); }
		public static void LogWarning(object message) { Send(message, LogType.Warning); }
		public static void LogError(object message) { Send(message, LogType.Error); }

		public static void LogException(Exception exception)
		{
			foreach (Application.LogCallback callback in Application.s_logCallbacks.ToArray())
				callback(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is a fixed 960 by 640 that code may set, unlike Unity, where width and
		/// height are read-only and report the real screen.
		/// </summary>
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
		public static bool lockCursor { get; set; }
	}

	/// <summary>Kept in memory and written to the file at PlayerPrefs.path after each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_path;

		/// <summary>The file: the PLAYER_PREFS setting, else playerprefs.txt in the working directory.</summary>
		public static string path
		{
			get { return s_path ?? Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "playerprefs.txt"; }
			set
			{
				s_path = value;
				s_values = null;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3) continue;
							string key = Unescape(parts[1]), value = Unescape(parts[2]);
							if (parts[0] == "i") s_values[key] = int.Parse(value, CultureInfo.InvariantCulture);
							else if (parts[0] == "f") s_values[key] = float.Parse(value, CultureInfo.InvariantCulture);
							else s_values[key] = value;
						}
					}
				}
				return s_values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path, sb.ToString());
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
	}

	/// <summary>
	/// This only records the type, and nothing here adds the required component; Unity adds it when
	/// the script is added to an object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
