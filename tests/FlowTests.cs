/*
 * Drives whole scenes through a Host and checks what they show, by reading text objects through
 * Host.TextOf and Host.Texts. Each test calls Play.Start, which clears PlayerPrefs, so best times
 * and failure counts are seeded after it and before any frame runs. Taps, keys, drags and waits
 * then advance frames. CompleteLevel1 plays level1 to its complete screen. Other tests skip the
 * flying and call GameManager.SetCompleted or SetFailed directly.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The flow around the levels: completion, the pause screen, the loading screen, the
/// loader scene, the cutscene and the debug menu.</summary>
public class FlowTests
{
	/// <summary>
	/// The expected button lists in PauseScreenOffersTheButtonsForHowTheLevelStopped are joined in
	/// this order with the hidden names left out, so each expected string must follow this order.
	/// </summary>
	static readonly string[] PauseTexts = { "ResumeButton", "MenuButton", "RestartButton", "NextButton", "ChapterButton", "SkipSignpostText", "LeaderboardButton" };

	/// <summary>Plays level1 to the end, well inside its gold time.</summary>
	static void CompleteLevel1(Host host)
	{
		host.Wait(3);
		host.Tap("Planet2");
		// Play.Until returns false if the count never reads "0" within 8 seconds, and that fails
		// the assert.
		Assert.True(Play.Until(host, () => Host.TextOf("BunnyCount") == "0", 8));
		host.Tap("Goal");
		Assert.True(Play.Until(host, () => Host.Texts().Contains("Level Complete!"), 8));
	}

	[Fact]
	public void CompletingALevelShowsTimeAndStarsKeepsTheBestTimeUnlocksTheChapterAndTheNextLevel()
	{
		Host host = Play.Start("level1");
		// Seeded after Play.Start, because Start deletes every pref.
		PlayerPrefs.SetFloat("First Flight", 50); // two stars before
		PlayerPrefs.SetFloat("Second Flight", 10); // three stars there: 5 of the 6 chapter 2 needs
		CompleteLevel1(host);
		// This run beats the seeded 50, so the stored best is now this run's time and the screen
		// shows that value, formatted.
		Assert.Equal(StringFormatUtils.FormatTime(PlayerPrefs.GetFloat("First Flight")), Host.TextOf("LevelTime"));
		Assert.Equal("+", Host.TextOf("Star2Before"));
		Assert.True(Play.Until(host, () => Host.TextOf("Star3Won") == "*", 4));
		// The popup is timed, so it is polled rather than read at once: the 3 stars here plus
		// Second Flight's 3 reach the 6 that chapter 2 needs.
		Assert.True(Play.Until(host, () => Host.TextOf("PopupLine1") == "Chapter 2", 3));
		Assert.Equal("Unlocked!", Host.TextOf("PopupLine2"));
		host.Wait(2.5f);
		// Tapping the popup dismisses it, and one second later its text is gone.
		host.Tap("PopupLine1");
		host.Wait(1);
		Assert.Null(Host.TextOf("PopupLine1"));
		host.Tap("NextButton");
		// Indexes are game mode 0, chapter 0, level 1, which is the level after level1.
		Assert.True(Scenes.Data.gameModes[0].chapters[0].levels[1].Unlocked);
	}

	[Theory]
	[InlineData("", null)] // 3 stars in all
	[InlineData("Second Flight=10", "Chapter 2")] // this run's stars reach the 6 of chapter 2
	[InlineData("Second Flight=10,Third Flight=10", "Golden Key")] // chapter 2 was open; every chapter 1 level has a time
	[InlineData("First Flight=0.5,Second Flight=10", null)] // a slower replay at the same rating gains nothing
	public void UnlockPopupsShowWhenTheStarsJustGainedReachAThreshold(string times, string popup)
	{
		Host host = Play.Start("level1");
		// Each entry is "name=seconds". Empty pieces are dropped, so "" seeds nothing. Parsing
		// uses the invariant culture, so "0.5" reads the same under any locale.
		foreach (string[] pair in times.Split(',').Where(s => s.Length > 0).Select(s => s.Split('=')))
			PlayerPrefs.SetFloat(pair[0], float.Parse(pair[1], CultureInfo.InvariantCulture));
		float best = PlayerPrefs.GetFloat("First Flight", float.MaxValue);
		host.Wait(3);
		host.Tap("Planet2");
		host.Wait(1);
		// Completes the level without flying to the goal.
		GameManager.Instance.SetCompleted("Level Complete!", float.MaxValue, 0);
		host.Wait(4);
		// The Golden Key unlock shows on KeyLine1 instead of PopupLine1, so whichever is present
		// is compared; both are null when nothing unlocked.
		Assert.Equal(popup, Host.TextOf("PopupLine1") ?? Host.TextOf("KeyLine1"));
		// The stored best is the lower of the old best and this run. In the "First Flight=0.5"
		// case the slower run leaves 0.5 stored.
		Assert.Equal(Mathf.Min(best, GameManager.Instance.LevelTime), PlayerPrefs.GetFloat("First Flight"));
	}

	[Theory]
	[InlineData("level1", "pause", 0, "ResumeButton MenuButton RestartButton")]
	[InlineData("level1", "complete", 0, "MenuButton RestartButton NextButton LeaderboardButton")]
	[InlineData("level3", "complete", 0, "MenuButton RestartButton ChapterButton")]
	[InlineData("level1", "fail", 0, "MenuButton RestartButton")]
	[InlineData("level1", "fail", 4, "MenuButton RestartButton NextButton SkipSignpostText")]
	public void PauseScreenOffersTheButtonsForHowTheLevelStopped(string scene, string how, int failedBefore, string expected)
	{
		Host host = Play.Start(scene);
		// With 4 failures already stored, one more failure is where Next and the skip signpost
		// appear, as the last case expects.
		PlayerPrefs.SetInt("levelFailedCount", failedBefore);
		host.Wait(1);
		// "pause" presses the key, "complete" and anything else finish the level directly, so
		// "fail" needs no test of its own.
		if (how == "pause") host.Key("Pause");
		else if (how == "complete") GameManager.Instance.SetCompleted("Level Complete!", float.MaxValue, 0);
		else GameManager.Instance.SetFailed("Crashed!", 0, 1);
		host.Wait(4);
		// Keeps only the names that currently show a text and joins them in PauseTexts order.
		Assert.Equal(expected, string.Join(" ", PauseTexts.Where(name => Host.TextOf(name) != null)));
	}

	[Fact]
	public void PauseScreenTogglesSoundPansAndZoomsTheCameraResumesAndRestarts()
	{
		Host host = Play.Start("level1");
		host.Wait(2);
		// A two-finger touch opens the pause screen, as the "Paused" text confirms.
		host.Touch2();
		Assert.Equal("Paused", Host.TextOf("PausedText"));
		host.Wait(3.5f);
		Assert.Equal("Drag to look around", Host.TextOf("DragSignpostText"));
		host.Tap("MusicButton");
		Assert.Equal("(off)", Host.TextOf("MusicButtonOff"));
		Assert.True(Host.Find("MusicButtonClick"));
		Camera cam = ShipFollowCamera.Instance.camera;
		float x = cam.transform.position.x;
		// Dragging from x 480 to x 300 on screen must move the camera more than 10 units towards
		// higher x.
		host.Drag(new Vector3(480, 320, 0), new Vector3(300, 320, 0));
		host.Wait(1);
		Assert.Null(Host.Find("MusicButtonClick"));
		Assert.True(cam.transform.position.x > x + 10, "dragged and flung right");
		// Spreading the fingers must bring the orthographic size below 25.
		host.Pinch(200);
		Assert.True(cam.orthographicSize < 25, "fingers apart zoom in");
		host.Key("Escape");
		Assert.Null(Host.TextOf("PausedText"));
		host.Key("Pause");
		host.Wait(0.5f);
		host.Tap("RestartButton");
		host.Wait(1);
		host.Key("Pause");
		Assert.Equal("Paused", Host.TextOf("PausedText"));
		// The music setting survives the restart, while the SFX button, never tapped, still shows
		// no "(off)".
		Assert.Equal("(off)", Host.TextOf("MusicButtonOff"));
		Assert.Null(Host.TextOf("SFXButtonOff"));
	}

	[Fact]
	public void NextLevelLoadsBehindTheLoadingScreenShowsAHintAndBeginsOnATap()
	{
		Host host = Play.Start("level1");
		CompleteLevel1(host);
		host.Wait(4);
		host.Key("Launch");
		// The material is captured right after Launch so its tint alpha can be read partway
		// through the fade.
		Material background = LoadingScreen.Instance.background.material;
		host.Wait(0.25f);
		// A quarter second in, the alpha must sit between 0.3 and 0.7, so the background is
		// mid-fade.
		Assert.InRange(background.GetColor("_TintColor").a, 0.3f, 0.7f);
		// A press held through the load waits for its release before the prompt.
		Input.SetMouse(Vector3.zero, true);
		host.Wait(2);
		Input.SetMouse(Vector3.zero, false);
		Assert.True(Play.Until(host, () => Host.TextOf("ContinueText") == "Tap to continue", 2));
		// The next level is already loaded while the prompt is still up.
		Assert.Equal("level2", Application.loadedLevelName);
		Assert.Equal("Tap a planet", Host.TextOf("HintLine1"));
		Vector3 start = Ship.Instance.transform.position;
		host.Wait(1);
		// The ship stays still until the prompt is tapped.
		Assert.Equal(start, Ship.Instance.transform.position);
		host.Tap("ContinueText");
		host.Wait(1);
		Assert.NotEqual(start, Ship.Instance.transform.position);
		Assert.False(LoadingScreen.Instance.gameObject.active);
		host.Tap("Planet2");
		// The first planet tap after the loading screen starts the level.
		Assert.True(GameManager.Instance.LevelStarted);
	}

	[Theory]
	[InlineData("", "hint_tap hint_reverse", "hint_tap")] // none shown yet: the first listed
	[InlineData("hint_tap", "hint_tap hint_reverse", "hint_reverse")] // the least shown
	[InlineData("hint_tap hint_tap hint_bunnies", "", "hint_bunnies")] // no list: any unlocked hint
	[InlineData("", "", null)] // no list and nothing unlocked
	public void LoadingScreenPicksTheLeastShownEligibleHint(string shown, string levelHints, string expected)
	{
		Play.Start("level1");
		// Each occurrence adds one to that hint's shown count, so "hint_tap hint_tap" leaves a
		// count of 2.
		foreach (string name in shown.Split(' ').Where(s => s.Length > 0))
			PlayerPrefs.SetInt(name, PlayerPrefs.GetInt(name) + 1);
		// An empty list is passed as null, which the last two cases treat as no list.
		HintData hint = Scenes.Data.GetNextHint(levelHints.Length > 0 ? levelHints.Split(' ') : null);
		// hint?.hintName yields null when no hint is returned, matching the null expectation.
		Assert.Equal(expected, hint?.hintName);
	}

	[Theory]
	[InlineData("", "title")]
	[InlineData("level2", "level2")]
	public void LoaderShowsItsTextMovesItsShipAndLoadsItsSceneOrTheOneSet(string sceneToLoad, string expected)
	{
		Host host = Play.Start("loader");
		// Set after Play.Start clears prefs; the cases expect an empty value to end in the title
		// scene.
		PlayerPrefs.SetString("sceneToLoad", sceneToLoad);
		Assert.Equal("Loading...", Host.TextOf("LoaderText"));
		Transform ship = Host.Find("ProgressShip").transform;
		float x = ship.position.x;
		host.Wait(0.5f);
		// After half a second the progress ship must have moved towards higher x.
		Assert.True(ship.position.x > x);
		Assert.True(Play.Until(host, () => Application.loadedLevelName == expected, 2));
		// UnityEngine.Object converts to false when missing, so this checks a telemetry manager
		// exists after the load.
		Assert.True(TelemetryManager.Instance);
	}

	[Fact]
	public void CutscenePlaysWithHintBubblesOnAFirstRunAndIsSkippedOnARestart()
	{
		Host host = Play.Start("cutscene1");
		host.Wait(1);
		// During the cutscene only the cutscene camera renders.
		Assert.True(CutsceneCamera.Instance.camera.enabled);
		Assert.False(ShipFollowCamera.Instance.camera.enabled);
		Assert.Contains("Fly into the worm hole", Host.Texts());
		// Waits until the cutscene camera's instance is destroyed, which Unity's bool conversion
		// reports as false.
		Assert.True(Play.Until(host, () => !CutsceneCamera.Instance, 5));
		Assert.True(ShipFollowCamera.Instance.camera.enabled);
		host.Key("Pause");
		host.Wait(0.5f);
		host.Tap("RestartButton");
		host.Wait(0.5f);
		// After a restart the cutscene does not play again and its hint bubble text is absent.
		Assert.False(CutsceneCamera.Instance);
		Assert.True(ShipFollowCamera.Instance.camera.enabled);
		Assert.DoesNotContain("Fly into the worm hole", Host.Texts());
	}

	[Fact]
	public void DebugMenuLoadsTheTappedLevelAndTheLoadLevelButtonItsScene()
	{
		Host host = Play.Start("menu");
		// One frame lets the menu build its level list before its texts are read.
		host.Frame();
		Assert.Contains("[cutscene1]", Host.Texts());
		// Tap returns whether it hit something, so a missing button fails here rather than later.
		Assert.True(host.Tap("level2"));
		Assert.Equal("level2", Application.loadedLevelName);
		host.Load("menu");
		Assert.True(host.Tap("LoadLevelButton"));
		Assert.Equal("cutscene1", Application.loadedLevelName);
	}
}
