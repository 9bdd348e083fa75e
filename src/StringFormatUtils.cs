public class StringFormatUtils
{
	/// <summary>
	/// Formats seconds as minutes, seconds and hundredths, "m:ss.hh": 65.437 gives "1:05.44".
	/// The time is rounded to the nearest hundredth.
	/// </summary>
	public static string FormatTime(float time)
	{
		int hundredths = (int)(time * 100f + 0.5f);
		return string.Format("{0}:{1:00}.{2:00}", hundredths / 6000, (hundredths / 100) % 60, hundredths % 100);
	}
}
