/*
 * Plays a show animation when the popup starts, runs the hide animation and close sound after
 * showTime seconds, and destroys the object when OnFinishedHide is called.
 */
using UnityEngine;

public class UIAchievementPopup : MonoBehaviour
{
	public float showTime = 4.0f;
	public Transform content;
	public SpriteText text;
	
	public SoundEffect closeSound;
	
	public AnimationClip showAnimation;
	public AnimationClip hideAnimation;
	
	public void Show()
	{
		animation.Play(showAnimation.name);
		Invoke("Hide", showTime);
	}
	
	public void Hide()
	{
		closeSound.PlaySound();
		animation.Play(hideAnimation.name);
	}
	
	public void OnFinishedHide()
	{
		Destroy(gameObject);
	}
	
	private void Awake()
	{
		// Content begins at zero scale, so nothing appears before the show animation sizes it.
		content.localScale = Vector3.zero;
	}
	
	// Use this for initialization
	private void Start()
	{
		Show();
	}
}
