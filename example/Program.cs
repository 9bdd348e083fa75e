using System;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, loads the one named on the command line (default "title"),
/// then plays it with the commands read from standard input, one per line:
/// tap NAME, key BUTTON, pinch D, touch2, wait SECONDS, show, prefs, sound.
/// With "--telemetry-server PORT [SC]" it runs the telemetry server stand-in instead, printing
/// each upload until stopped (Ctrl+C); point a run's http_proxy at http://127.0.0.1:PORT.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length > 1 && args[0] == "--telemetry-server")
		{
			TelemetryServer server = new TelemetryServer(int.Parse(args[1]));
			server.statusCode = args.Length > 2 ? args[2] : null;
			server.OnUpload = upload => Console.WriteLine("upload: " + string.Join(" ", System.Linq.Enumerable.Select(upload, p => p.Key + "=" + p.Value)));
			Console.WriteLine("telemetry server on " + server.ProxyUrl);
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			return 0;
		}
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
