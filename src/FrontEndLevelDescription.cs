using UnityEngine;

/// <summary>
/// Describes the selected level on the level screen: its number across the game mode, its name,
/// the best time and the gold and silver times.
/// </summary>
public class FrontEndLevelDescription : MonoBehaviour
{
	public SpriteText levelNumberText;
	public SpriteText levelNameText;
	public SpriteText bestTimeText;
	public SpriteText goldTimeText;
	public SpriteText silverTimeText;

	public void Show(LevelData level, int levelNumber)
	{
		gameObject.SetActiveRecursively(true);
		
		levelNumberText.Text = levelNumber.ToString();
		levelNameText.Text = level.levelName;
		
		// A level never finished has no best time.
		bestTimeText.Text = level.GetTime() > 0 ? level.GetTimeString() : "-";
		goldTimeText.Text = StringFormatUtils.FormatTime(level.goldTime);
		silverTimeText.Text = StringFormatUtils.FormatTime(level.silverTime);
	}
}
