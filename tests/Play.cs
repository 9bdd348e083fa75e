using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene the way the example does, on a fresh engine and empty PlayerPrefs.</summary>
public static class Play
{
	public static readonly List<string> Output = new List<string>();

	public static Host Start(string scene)
	{
		Engine.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests");
		Directory.CreateDirectory(dir);
		PlayerPrefs.path = Path.Combine(dir, "prefs.txt");
		PlayerPrefs.DeleteAll();
		Output.Clear();
		Scenes.Register();
		Host host = new Host(Output.Add);
		host.Load(scene);
		return host;
	}

	/// <summary>Waits until the condition holds, up to a limit of seconds; true if it did.</summary>
	public static bool Until(Host host, System.Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds; t += Host.FrameTime)
		{
			if (condition()) return true;
			host.Frame();
		}
		return condition();
	}
}
