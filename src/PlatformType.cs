namespace Platform
{
	/// <summary>
	/// The platform whose game-center ids a SocialBindings holds.
	/// </summary>
	public enum PlatformType
	{
		IOS,
		Android
	}
}
