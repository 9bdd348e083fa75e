/*
 * Plays the title scene's chapter and level select screens from fresh prefs. OpenChapter1 starts
 * the title, seeds best times from alternating name and seconds arguments, opens Chapter 1 and
 * waits for its screen. Locked reads the lock flag from every FrontEndButton_SelectLevel in the
 * scene and joins the names of the locked levels. Tests compare the star total, these lock lists
 * and the current screen name against the seeded times.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontEndTests
{
	/// <summary>Starts the title with the given best times (level name, seconds) and opens Chapter 1.</summary>
	static Host OpenChapter1(params object[] times)
	{
		Host host = Play.Start("title");
		// The arguments pair up as string then float. A boxed int such as 10 fails the (float)
		// cast, so callers write 10f, and an odd count runs past the end of the array.
		for (int i = 0; i < times.Length; i += 2) PlayerPrefs.SetFloat((string)times[i], (float)times[i + 1]);
		host.Wait(1);
		host.Tap("Chapter 1");
		Assert.True(Play.Until(host, () => Host.TextOf("ChapterName") == "Chapter 1", 2));
		return host;
	}

	static string Locked()
	{
		FrontEndButton_SelectLevel[] buttons = (FrontEndButton_SelectLevel[])Object.FindObjectsOfType(typeof(FrontEndButton_SelectLevel));
		// The joined order follows FindObjectsOfType, which the expected strings rely on.
		return string.Join(",", buttons.Where(b => b.locked).Select(b => b.level.levelName));
	}

	[Fact]
	public void ALevelIsChosenOnItsChapterScreenPlayedAndTheMenuReturnsToThatChapter()
	{
		Host host = OpenChapter1();
		Assert.Equal("0/9", Host.TextOf("Stars"));
		host.Wait(1);
		host.Tap("Level 1-2");
		// Level 1-2 is locked on fresh prefs, so the tap selects nothing and no level name shows.
		Assert.Null(Host.TextOf("LevelName"));

		// The first tap only selects: it shows the name and "-" for no best time, and the scene
		// stays on the title.
		host.Tap("Level 1-1");
		Assert.Equal("First Flight", Host.TextOf("LevelName"));
		Assert.Equal("-", Host.TextOf("BestTime"));
		Assert.Equal("title", Application.loadedLevelName);
		// The menu ship must fly to within 2 units of the selected level within a second.
		Assert.True(Play.Until(host, () => Vector3.Distance(Host.Find("MenuShip").transform.position, Host.Find("Level 1-1").transform.position) < 2, 1));

		host.Tap("Level 1-1");
		Assert.True(Play.Until(host, () => Host.TextOf("ContinueText") != null, 3));
		Assert.Equal("level1", Application.loadedLevelName);
		host.Tap("ContinueText");
		host.Wait(1);
		host.Key("Pause");
		host.Wait(1);
		host.Tap("MenuButton");
		// The pause menu's button leads back to the chapter the level came from, not to the top of
		// the title.
		Assert.True(Play.Until(host, () => Host.TextOf("ChapterName") == "Chapter 1", 3));
		Assert.Equal("title", Application.loadedLevelName);
	}

	[Fact]
	public void TheChapterButtonOfAFinishedChapterOpensTheChapterList()
	{
		Host host = Play.Start("level1");
		PlayerPrefs.SetString("lastChapter", "Chapter 1");
		host.Wait(1);
		GameManager.Instance.LoadChapterMenu();
		Assert.True(Play.Until(host, () => Application.loadedLevelName == "title" && FrontEnd.Instance.CurrentScreen, 3));
		// With lastChapter set to Chapter 1, the chapter menu call lands on the chapter list.
		Assert.Equal("Chapters", FrontEnd.Instance.CurrentScreen.screenName);
	}

	[Theory]
	[InlineData(50f, 0f, "2/9", "Second Flight,Third Flight", "Chapter 1")]
	[InlineData(10f, 0f, "3/9", "Third Flight", "Chapter 1")]
	[InlineData(10f, 10f, "6/9", "", "Chapter 2")]
	public void LevelsAndChaptersUnlockAsTheGameModesStarsReachTheirThreshold(float first, float second, string stars, string locked, string chapterAfterTap)
	{
		// Ratings decide the cases: 50 gives 2 stars, 10 gives 3 and 0 gives none. Only 10 plus 10
		// reaches the 6 stars that open Chapter 2, so the tap on it works only in that case.
		Host host = OpenChapter1("First Flight", first, "Second Flight", second);
		Assert.Equal(stars, Host.TextOf("Stars"));
		// The wait lets the unlock sequence finish before the locks are read.
		host.Wait(3);
		Assert.Equal(locked, Locked());
		host.Tap("Chapter 2");
		host.Wait(1.5f);
		Assert.Equal(chapterAfterTap, FrontEnd.Instance.CurrentScreen.screenName);
	}

	[Fact]
	public void LevelsUnlockOneAtATime()
	{
		Host host = OpenChapter1("First Flight", 10f, "Second Flight", 10f);
		// At 0.6 seconds both levels are still locked. Second Flight then unlocks alone, and Third
		// Flight unlocks between 0.4 and 0.6 seconds later.
		host.Wait(0.6f);
		Assert.Equal("Second Flight,Third Flight", Locked());
		Assert.True(Play.Until(host, () => Locked() != "Second Flight,Third Flight", 2));
		Assert.Equal("Third Flight", Locked());
		host.Wait(0.4f);
		Assert.Equal("Third Flight", Locked());
		host.Wait(0.2f);
		Assert.Equal("", Locked());
		// The unlock is stored under the level name plus "_unlocked".
		Assert.Equal(1, PlayerPrefs.GetInt("Third Flight_unlocked"));
	}

	[Fact]
	public void OnlyASecondTapOnTheSelectedLevelLoadsIt()
	{
		Host host = OpenChapter1("First Flight", 10f);
		host.Wait(2);
		host.Tap("Level 1-1");
		host.Tap("Level 1-2");
		Assert.Equal("Second Flight", Host.TextOf("LevelName"));
		host.Tap("Level 1-1");
		Assert.Equal("First Flight", Host.TextOf("LevelName"));
		// A 10-second best reads "0:10.00".
		Assert.Equal("0:10.00", Host.TextOf("BestTime"));
		host.Wait(0.5f);
		Assert.False(LoadingScreen.Active);
		host.Tap("Level 1-1");
		Assert.True(LoadingScreen.Active);
	}
}
