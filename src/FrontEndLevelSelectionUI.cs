using UnityEngine;

/// <summary>
/// The level screen's interface: chapter name and star count, replaced by the level description
/// once a level is selected. Hidden until a level screen shows it.
/// </summary>
public class FrontEndLevelSelectionUI : MonoBehaviour
{
	public static FrontEndLevelSelectionUI Instance;
	
	public SpriteText chapterNameText;
	public SpriteText starCountText;
	public GameObject starCount;
	public FrontEndLevelDescription levelDescription;

	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		
		// No level is selected yet, so the star count shows instead of a description.
		levelDescription.gameObject.SetActiveRecursively(false);
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}

	/////////////////////////////////////////////////////////////////////////

	private void Awake()
	{
		Instance = this;
		
		gameObject.SetActiveRecursively(false);
	}
}
