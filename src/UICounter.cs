using UnityEngine;

public class UICounter : MonoBehaviour
{
	public SpriteText textMesh;
	public SpriteText textShadowMesh;
	
	// Use this for initialization
	private void Start()
	{
		// Place in the lower left of the gui camera
		float cameraHeight = GameManager.Instance.guiCamera.orthographicSize;
		// The orthographic size is half the view height, so half the width is that times the
		// aspect; 5 at 16:9 puts x at about -8.9.
		float cameraAspect = (float)Screen.width / (float)Screen.height;
		transform.position = new Vector3(-cameraHeight * cameraAspect, cameraHeight, 1);
	}
	
	public string Text
	{
		set
		{
			textMesh.Text = value;
			textShadowMesh.Text = value;
			// Only the main text punches; the shadow keeps its scale.
			iTween.PunchScale(textMesh.gameObject, new Vector3(0.25f, 0.25f, 0.25f), 0.5f);
		}
	}
}
