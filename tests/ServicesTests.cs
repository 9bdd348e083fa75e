/*
 * Tests that drive the game through the Play and Host helpers and check its services: achievements
 * and scores reported into the static GameCenter lists, level attempts sent to a local
 * TelemetryServer, cameras shrunk for an ad, the purchase popup, and music and sound settings. The
 * GameCenter lists and PlayerPrefs are static and outlive a test, so the constructor clears the
 * lists. Server() sets the web proxy and files directory, and Dispose undoes both. Telemetry tests
 * call Server() before starting the game so that every upload reaches the test server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>The services: achievements and leaderboards, telemetry, ads and the purchase popup,
/// and sound.</summary>
public class ServicesTests : IDisposable
{
	static readonly string FilesDir = Path.Combine(Path.GetTempPath(), "game-tests", "files");
	static readonly string TelemetryFile = Path.Combine(FilesDir, "telemetry.xml");
	/// <summary>
	/// The cameras keep 1 - 0.078125 = 0.921875 of the viewport height.
	/// </summary>
	static readonly float AdHeight = 1 - 50 / 640.0f; // the ad's 50 pixels of a 960 x 640 screen

	public ServicesTests()
	{
		// Reports from earlier tests stay in these static lists, so clearing them makes the
		// exact-sequence asserts see only this test's reports.
		GameCenter.ReportedAchievements.Clear();
		GameCenter.ReportedScores.Clear();
		GameCenter.ShownLeaderboards.Clear();
	}

	public void Dispose()
	{
		// Undoing Server() here means later tests do not send requests through a proxy to a server
		// that has been disposed.
		WWW.proxy = null;
		Environment.SetEnvironmentVariable("APP_FILES_DIR", null);
	}

	/// <summary>A telemetry server the game's requests reach, and an empty app files directory.</summary>
	static TelemetryServer Server()
	{
		// Deleting the saved queue first means the game starts with no attempts left over from an
		// earlier test.
		Directory.CreateDirectory(FilesDir);
		File.Delete(TelemetryFile);
		Environment.SetEnvironmentVariable("APP_FILES_DIR", FilesDir);
		TelemetryServer server = new TelemetryServer(0);
		WWW.proxy = new WebProxy(server.ProxyUrl);
		return server;
	}

	/// <summary>Starts the scene again on a fresh engine, keeping PlayerPrefs, as a new run does,
	/// and runs its first frame.</summary>
	static Host Rerun(string scene)
	{
		// The scenes are registered after the reset so the fresh engine has them, and the output
		// still goes to Play.Output, so later asserts see both runs.
		Engine.Reset();
		Scenes.Register();
		Host host = new Host(Play.Output.Add);
		host.Load(scene);
		host.Frame();
		return host;
	}

	static TelemetryManager Manager()
	{
		TelemetryManager manager = null;
		// The component only exists once Build has run, so the closure captures it for the return.
		Engine.Build(() => manager = new GameObject("TelemetryManager").AddComponent<TelemetryManager>());
		return manager;
	}

	[Fact]
	public void AchievementsCountTheirEventsInALevelAndTheFinishedTimeGoesToTheLeaderboard()
	{
		Host host = Play.Start("services1");
		// Play.Until steps the host until the condition holds or the time limit runs out,
		// returning whether it held.
		Assert.True(Play.Until(host, () => Host.Texts().Contains("Gobbler"), 5));
		Assert.Equal(new[] { "ach.gobbler" }, GameCenter.ReportedAchievements);
		// Three reverses reach the Turnabout goal, which the next test shows is 3.
		for (int i = 0; i < 3; i++)
		{
			host.Key("Reverse");
			host.Wait(0.5f);
		}
		Assert.True(Play.Until(host, () => Host.Texts().Contains("Turnabout"), 1));
		host.Tap("Planet2");
		Assert.True(Play.Until(host, () => Host.Texts().Contains("Level Complete!"), 8));
		Assert.Equal(new[] { "ach.gobbler", "ach.turnabout", "ach.shockproof", "ach.hat_trick" }, GameCenter.ReportedAchievements);
		Assert.True(Play.Until(host, () => Host.Texts().Contains("Hat Trick"), 1));
		GameCenter.Score score = Assert.Single(GameCenter.ReportedScores);
		Assert.Equal("lb.services", score.leaderboardId);
		// The score is the saved finish time in hundredths: a time of 12.34 s is reported as 1234.
		Assert.Equal(Math.Round(PlayerPrefs.GetFloat("Services") * 100), score.value);
		Assert.True(Play.Until(host, () => Host.TextOf("LeaderboardButton") != null, 6));
		host.Tap("LeaderboardButton");
		Assert.Equal(new[] { "lb.services" }, GameCenter.ShownLeaderboards);
	}

	[Fact]
	public void AnAchievementIsReportedOnceWhenItsCountReachesTheGoalAndItsCountOutlivesTheRun()
	{
		Play.Start("services1");
		Achievement_Count turnabout = SocialManager.Instance.GetComponentInChildren<Achievement_Reverse>();
		turnabout.Increment();
		turnabout.Increment();
		Assert.Empty(GameCenter.ReportedAchievements);
		// The rerun keeps PlayerPrefs, so the count resumes at 2 and the next increment reaches
		// the goal.
		Host host = Rerun("services1");
		turnabout = SocialManager.Instance.GetComponentInChildren<Achievement_Reverse>();
		turnabout.Increment();
		turnabout.Increment();
		Assert.Equal(new[] { "ach.turnabout" }, GameCenter.ReportedAchievements);
		// Reporting happens once, at the third increment, and the stored count stays at 3 after
		// the fourth.
		Assert.Equal(3, PlayerPrefs.GetInt("achievement_Turnabout"));
		host.Wait(1);
		// Exactly one popup text appears, even though the count went past the goal.
		Assert.Equal(new[] { "Turnabout" }, Host.Texts().Where(t => t == "Turnabout"));
	}

	[Theory]
	[InlineData(true, "gobbler", "ach.first", false)]
	[InlineData(true, "Hat Trick", null, true)]
	[InlineData(false, "FIRST FLIGHT", "lb.first", false)]
	[InlineData(false, "Services", null, false)]
	public void IdsAreFoundByNameIgnoringCaseTheFirstMatchWinningAndOnlyAMissingAchievementIsAnError(bool achievement, string name, string id, bool error)
	{
		Play.Start("purchase");
		SocialBindings bindings = new GameObject("Bindings").AddComponent<SocialBindings>();
		// Each pair differs only in case: "gobbler" matches the first entry and gives ach.first,
		// while the missing names give null.
		bindings.achievementNameIds = new[] { new SocialBindings.AchievementNameId { name = "Gobbler", id = "ach.first" }, new SocialBindings.AchievementNameId { name = "GOBBLER", id = "ach.second" } };
		bindings.leaderboardNameIds = new[] { new SocialBindings.LeaderboardNameId { name = "First Flight", id = "lb.first" }, new SocialBindings.LeaderboardNameId { name = "first flight", id = "lb.second" } };
		Assert.Equal(id, achievement ? bindings.FindAchievementId(name) : bindings.FindLeaderboardId(name));
		// Only the missing achievement writes a line starting with "error:"; a missing leaderboard
		// stays silent.
		Assert.Equal(error, Play.Output.Any(line => line.StartsWith("error:")));
	}

	[Fact]
	public void LevelAttemptsAreUploadedOneAtATimeUntilTheServerSaysStopWhichIsKept()
	{
		using (TelemetryServer server = Server())
		{
			Host host = Play.Start("telemetry");
			host.Wait(1.5f);
			host.Tap("Planet2"); // before the invulnerability: the fence kills the ship
			Assert.True(Play.Until(host, () => Host.TextOf("Message") == "electricity", 5));
			host.Wait(3);
			host.Tap("RestartButton");
			host.Wait(2);
			host.Key("Pause");
			host.Wait(1);
			host.Tap("RestartButton");
			Assert.True(Play.Until(host, () => server.Uploads.Count == 2, 45));
			// The two attempts arrive one at a time, in the order they were played, each carrying
			// its outcome field.
			Assert.Equal(new[] { "6", "1" }, server.Uploads.Select(u => u["o"]));
			Assert.Equal("services1", server.Uploads[0]["l"]);
			// From now on the server's reply tells the game to stop, so of the next two attempts
			// only the first is uploaded.
			server.statusCode = "1";
			for (int i = 0; i < 2; i++)
			{
				host.Wait(1);
				host.Key("Pause");
				host.Wait(1);
				host.Tap("RestartButton");
			}
			Assert.True(Play.Until(host, () => server.Uploads.Count == 3, 45));
			// Waiting 45 more seconds shows that no further upload follows the stop reply.
			host.Wait(45);
			Assert.Equal(3, server.Uploads.Count);
			Engine.Shutdown();
			XmlDocument saved = new XmlDocument();
			saved.Load(TelemetryFile);
			// The saved queue records call as False and still holds the one attempt that was never
			// sent.
			Assert.Equal("False", saved.DocumentElement.GetAttribute("call"));
			Assert.Equal(1, saved.DocumentElement.ChildNodes.Count);
			// A new run reads that flag from the file and sends nothing.
			Rerun("telemetry").Wait(45);
			Assert.Equal(3, server.Uploads.Count);
		}
	}

	[Fact]
	public void TheQueueKeepsTheFirst64AttemptsInTheFileAndTheNextRunUploadsThemInOrder()
	{
		using (TelemetryServer server = Server())
		{
			Engine.Reset();
			TelemetryManager manager = Manager();
			// Seventy attempts are queued, but only the first 64, level0 to level63, are kept.
			for (int i = 0; i < 70; i++) manager.Add(new SessionData("level" + i, i + 0.5f, SessionData.Outcome.Mine));
			Engine.Shutdown();
			XmlDocument saved = new XmlDocument();
			saved.Load(TelemetryFile);
			Assert.Equal(64, saved.DocumentElement.ChildNodes.Count);
			Manager();
			for (int i = 0; i < 70; i++) Engine.Frame(Host.FrameTime);
			List<Dictionary<string, string>> uploads = server.Uploads;
			Assert.Equal(Enumerable.Range(0, 64).Select(i => "level" + i), uploads.Select(u => u["l"]));
			// The first upload sends its time of 0.5 as "500", along with its outcome and version
			// fields.
			Assert.Equal(new[] { "500", "3", "af1" }, new[] { uploads[0]["t"], uploads[0]["o"], uploads[0]["v"] });
			// The date field is the time the attempt was added, so it must lie in the last few
			// minutes.
			Assert.InRange(DateTimeOffset.Parse(uploads[0]["d"]), DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow);
		}
	}

	[Fact]
	public void AFailedUploadIsRetriedAfter15SecondsThenHalfAsLongAgainEachTime()
	{
		using (TelemetryServer server = Server())
		{
			// Every upload gets an HTTP 500, so the game keeps retrying the same attempt.
			server.httpStatus = 500;
			Engine.Reset();
			Manager().Add(new SessionData("level1", 1, SessionData.Outcome.Sucess));
			List<float> times = new List<float>();
			// The loop stops after four attempts, or at 200 seconds of game time if the retries
			// never come.
			while (times.Count < 4 && Time.time < 200)
			{
				Engine.Frame(Host.FrameTime);
				if (server.Uploads.Count > times.Count) times.Add(Time.time);
			}
			// Each gap is 1.5 times the one before: 15, then 22.5, then 33.75, each within 0.05 s.
			float[] expected = { 15, 22.5f, 33.75f };
			for (int i = 0; i < 3; i++) Assert.InRange(times[i + 1] - times[i], expected[i] - 0.05f, expected[i] + 0.05f);
		}
	}

	[Theory]
	[InlineData("BuyButton", "AdMobManager: Upgrade - not paid")]
	[InlineData("RestoreButton", "AdMobManager: RestoreTransactions - nothing to restore")]
	[InlineData("CancelButton", null)]
	public void EachPurchaseButtonClosesThePopupOverTheShrunkViewAndNothingIsBought(string button, string log)
	{
		Host host = Play.Start("purchase");
		host.Frame();
		Assert.Equal(AdHeight, Camera.main.rect.height, 3);
		// The popup's own camera is shrunk by the same amount as the main camera.
		Assert.Equal(AdHeight, Host.Find("PurchasePopup").camera.rect.height, 3);
		host.Wait(2.5f);
		Assert.True(host.Tap(button));
		host.Wait(1);
		Assert.Null(Host.Find("PurchasePopup"));
		// Cancel writes no AdMobManager log, while the other two buttons each write exactly one.
		Assert.Equal(log == null ? new string[0] : new[] { "log: " + log }, Play.Output.Where(line => line.Contains("AdMobManager")));
		// The ad stays up after the popup closes.
		Assert.True(AdMobManager.Instance.AdShowing);
	}

	[Fact]
	public void AShowingAdShrinksTheLevelCamerasAndAHiddenOneLeavesThemWhole()
	{
		Host host = Play.Start("level1");
		host.Wait(1);
		host.Key("Pause");
		host.Wait(1);
		Assert.Equal(AdHeight, Camera.main.rect.height, 3);
		Assert.Equal(AdHeight, Host.Find("PauseScreen(Clone)").camera.rect.height, 3);
		host.Tap("MenuButton");
		Assert.Equal(AdHeight, LoadingScreen.Instance.camera.rect.height, 3);
		// Hiding the ad during the load means the next level's camera gets the full height.
		AdMobManager.Instance.adShowing = false;
		Assert.True(Play.Until(host, () => Application.loadedLevelName == "title", 5));
		Application.LoadLevel("level1");
		host.Wait(1);
		Assert.Equal(1, Camera.main.rect.height);
		// Upright, the ad takes its height from the taller side.
		AdMobManager.Instance.adShowing = true;
		Screen.width = 640;
		Screen.height = 960;
		Camera.main.GetComponent<CameraViewport>().AdjustForAdmob();
		// The landscape size is restored after the adjustment, and the expected height is 1 -
		// 50/960 ≈ 0.948.
		Screen.width = 960;
		Screen.height = 640;
		Assert.Equal(1 - 50 / 960.0f, Camera.main.rect.height, 3);
	}

	[Theory]
	[InlineData(3, 0.0f, 0)]
	[InlineData(3, 0.5f, 1)]
	[InlineData(3, 0.99f, 2)]
	[InlineData(3, 1.0f, 2)]
	[InlineData(4, 0.5f, 2)]
	public void MusicPlaysTheLayerForTheProgressFromWhereTheLastOneWas(int count, float progress, int expected)
	{
		Play.Start("purchase");
		MusicTrack track = null;
		Engine.Build(() =>
		{
			track = new GameObject("Music").AddComponent<MusicTrack>();
			track.layers = Enumerable.Range(0, count).Select(i => new GameObject("Layer" + i).AddComponent<AudioSource>()).ToArray();
			foreach (AudioSource layer in track.layers) layer.clip = new AudioClip { length = 60 };
		});
		// After two seconds of playback the newly chosen layer must start at that same time, 2.
		Engine.Run(2);
		track.PlayLayerForProgress(progress);
		Assert.Equal(Enumerable.Range(0, count).Select(i => i == expected), track.layers.Select(l => l.isPlaying));
		Assert.Equal(2, track.layers[expected].time, 1);
	}

	[Fact]
	public void MusicFollowsProgressSlowsInBulletTimeDucksForLoadingAndTheSwitchesSilenceAndAreRemembered()
	{
		Host host = Play.Start("services1");
		host.Frame();
		AudioSource[] layers = MusicTrack.Instance.layers;
		Assert.True(layers[0].isPlaying);
		Assert.True(Play.Until(host, () => Time.timeScale == 0.25f, 3)); // the bullet-time pickup
		// The music's pitch follows the bullet-time scale of 0.25.
		Assert.Equal(0.25f, layers[0].pitch);
		Assert.True(Host.Find("Chime").audio.isPlaying);
		Assert.NotNull(Host.Find("Whoosh").audio.lastOneShot);
		Assert.True(Play.Until(host, () => layers[1].isPlaying && !layers[0].isPlaying, 3));
		Assert.True(Play.Until(host, () => Host.Find("AchievementPopup(Clone)"), 3));
		Assert.True(Play.Until(host, () => Host.Find("AchievementPopup(Clone)").audio.isPlaying, 1));
		Assert.Equal(1, Host.Find("AchievementPopup(Clone)").audio.volume);
		host.Key("Pause");
		host.Wait(1);
		host.Tap("MusicButton");
		host.Tap("SFXButton");
		// Tapping the music switch mutes the layer that is playing.
		Assert.True(layers[1].mute);

		host = Rerun("services1");
		// The switches are stored, so after a rerun the music starts muted and sound effects stay
		// silent in bullet time.
		Assert.True(MusicTrack.Instance.layers[0].mute);
		Assert.True(Play.Until(host, () => Time.timeScale == 0.25f, 3));
		Assert.False(Host.Find("Chime").audio.isPlaying);
		Assert.Null(Host.Find("Whoosh").audio.lastOneShot);
		host.Key("Pause");
		host.Wait(1);
		host.Tap("MenuButton");
		// Going to the menu ducks the music to half volume while loading.
		Assert.Equal(0.5f, MusicTrack.Instance.layers[0].volume);
	}
}
