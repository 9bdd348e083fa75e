using System;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, loads the one named on the command line (default "title"),
/// then plays it with the commands read from standard input, one per line:
/// tap NAME, key BUTTON, pinch D, touch2, wait SECONDS, show, prefs.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "title";
		Scenes.Register();
		Host host = new Host(Console.WriteLine);
		if (!Engine.HasScene(scene))
		{
			Console.WriteLine("unknown scene: " + scene);
			return 1;
		}
		host.Load(scene);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line.Trim());
			host.Execute(line);
		}
		// Quitting disables every object, as the phone does when the app ends.
		Engine.Shutdown();
		return 0;
	}
}
