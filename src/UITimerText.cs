/*
 * Timer label that shows and hides through clips; Hide only plays the clip, while Deactivate
 * switches it off at once. Start pins it to the GUI camera's top-right corner: size 5 on a 16:9
 * screen gives x 8.9 and y 5.
 */
using UnityEngine;

public class UITimerText : MonoBehaviour
{
	public SpriteText textMesh;
	public AnimationClip showAnim;
	public AnimationClip hideAnim;
	
	private bool m_visible;
	
	public string Text
	{
		set
		{
			textMesh.Text = value;
		}
	}
	
	public bool Visible
	{
		get
		{
			return m_visible;
		}
	}

	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		animation.Play(showAnim.name);
		m_visible = true;
	}
	
	public void Hide()
	{
		animation.Play(hideAnim.name);
		m_visible = false;
	}
	
	public void Deactivate()
	{
		gameObject.SetActiveRecursively(false);
		m_visible = false;
	}
	
	private void Start()
	{
		var camSize = GameManager.Instance.guiCamera.orthographicSize;
		var camAspect = (float)Screen.width / (float)Screen.height;
		
		transform.position = new Vector3(camSize * camAspect, camSize, 1.0f);
	}
}
