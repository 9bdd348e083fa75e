using UnityEngine;
using Xunit;

public class RescueTests
{
	[Fact]
	public void PickingUpEveryBunnyOpensTheGoalAndFlyingInCompletesTheLevel()
	{
		Host host = Play.Start("level1");
		host.Wait(3);
		Assert.Equal("1", Host.TextOf("BunnyCount"));
		host.Tap("Planet2");
		Assert.True(Play.Until(host, () => Host.TextOf("BunnyCount") == "0", 8));
		Assert.True(host.Tap("Goal"));
		Assert.True(Play.Until(host, () => Host.Texts().Contains("Level Complete!"), 8));
	}
}
