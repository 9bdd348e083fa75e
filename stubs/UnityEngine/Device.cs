// Stand-in for the Unity engine's device and network API (WWW, iPhoneSettings, the Android JNI and
// JavaVM calls): a plain replacement written for this project. WWW makes a real HTTP GET through
// the usual http_proxy setting. The device answers as a phone on Wi-Fi would; its id comes from
// the DEVICE_ID setting (else one made from the machine name) and the app's files and cache
// directories from APP_FILES_DIR and APP_CACHE_DIR (else folders under the temp directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_request;
		string m_error;
		string m_text = "";
		Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url)
		{
			m_request = Fetch(url);
		}

		async Task Fetch(string url)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.GetAsync(url))
				{
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						m_headers[h.Key] = string.Join(",", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						m_headers[h.Key] = string.Join(",", h.Value);
					m_text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}

		/// <summary>Host hook: later requests go through this proxy instead of the http_proxy
		/// setting read when the process started (null goes back to that setting).</summary>
		public static IWebProxy proxy
		{
			set { s_client = new HttpClient(new HttpClientHandler { Proxy = value }) { Timeout = TimeSpan.FromSeconds(30) }; }
		}

		public bool isDone { get { return m_request.IsCompleted; } }
		public string error { get { WaitUntilDone(); return m_error; } }
		public string text { get { WaitUntilDone(); return m_text; } }
		public Dictionary<string, string> responseHeaders { get { WaitUntilDone(); return m_headers; } }

		/// <summary>A coroutine that yields the request resumes once it is answered; waiting here
		/// keeps simulated time from running ahead of the network.</summary>
		internal bool WaitUntilDone()
		{
			m_request.Wait();
			return true;
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public enum iPhoneNetworkReachability
	{
		NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
	}

	public static class iPhoneSettings
	{
		public static iPhoneNetworkReachability internetReachability { get { return iPhoneNetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>A 40-hex-digit device id, as the phone reports it.</summary>
		public static string uniqueIdentifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("DEVICE_ID");
				if (!string.IsNullOrEmpty(id)) return id;
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class JavaVM
	{
		public static int AttachCurrentThread() { return 0; }
	}

	/// <summary>Answers the calls the game makes on the app's activity: its class, the current
	/// activity, and the files and cache directories as Java strings.</summary>
	public static class JNI
	{
		static readonly List<string> s_handles = new List<string> { null };
		static readonly List<string> s_ids = new List<string> { null };

		static IntPtr Handle(string value)
		{
			s_handles.Add(value);
			return new IntPtr(s_handles.Count - 1);
		}

		static int Id(string name)
		{
			s_ids.Add(name);
			return s_ids.Count - 1;
		}

		static string AppDirectory(string setting, string folder)
		{
			string dir = Environment.GetEnvironmentVariable(setting);
			if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "app", folder);
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static IntPtr FindClass(string name) { return Handle("class " + name); }
		public static int GetStaticFieldID(IntPtr clazz, string name, string sig) { return Id(name); }
		public static int GetMethodID(IntPtr clazz, string name, string sig) { return Id(name); }

		public static IntPtr GetStaticObjectField(IntPtr clazz, int fieldID)
		{
			return s_ids[fieldID] == "currentActivity" ? Handle("activity") : IntPtr.Zero;
		}

		public static IntPtr CallObjectMethod(IntPtr obj, int methodID)
		{
			if (s_handles[(int)obj] != "activity") return IntPtr.Zero;
			switch (s_ids[methodID])
			{
				case "getActivityFilesDir": return Handle(AppDirectory("APP_FILES_DIR", "files"));
				case "getActivityCacheDir": return Handle(AppDirectory("APP_CACHE_DIR", "cache"));
				default: return IntPtr.Zero;
			}
		}

		/// <summary>The string's characters in memory the caller reads with Marshal.</summary>
		public static IntPtr GetStringUTFChars(IntPtr str, int isCopy)
		{
			return Marshal.StringToHGlobalAnsi(s_handles[(int)str]);
		}

		/// <summary>Frees the characters GetStringUTFChars gave out.</summary>
		public static void ReleaseStringUTFChars(IntPtr str, IntPtr chars)
		{
			Marshal.FreeHGlobal(chars);
		}
	}
}
