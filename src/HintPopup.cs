/*
 * Shows a hint bubble on a level's first run, once its position is within the central part of an
 * enabled camera's view. The bubble stays up at least showTimeMin seconds and at most showTimeMax
 * seconds, then hides for good; all of this runs from OnRenderObject.
 */
using UnityEngine;

public class HintPopup : MonoBehaviour {
	
	public string hintTitle;
	public Texture hintTexture;
	
	public UIHintBubble hintBubble;
	public Transform followTarget;
	
	private UIHintBubble m_hintBubbleInstance;
	
	private bool m_shown = false;
	private bool m_hiding = false;
	private float m_showTime = 0;
	public float showTimeMin = 3;
	public float showTimeMax = 5;
	
	private bool IsOnScreen()
	{
		// With no cutscene camera instance, the hint never counts as on screen.
		if(!CutsceneCamera.Instance) {
			return false;
		}
		
		foreach(Camera camera in Camera.allCameras) {
			if(camera.enabled) {
				Vector3 screenPosition = camera.WorldToViewportPoint(transform.position);
				// Only the central 80% of the viewport counts, with a 0.1 margin on each side.
				if(screenPosition.x > 0.1f && screenPosition.x < 0.9f && screenPosition.y > 0.1f && screenPosition.y < 0.9f) {
					return true;
				}
			}
		}
		return false;
	}
	
	void Start()
	{
		if(!GameManager.Instance.FirstRun) {
			gameObject.active = false;
		}
	}
	void OnRenderObject()
	{
		if(m_hiding) {
			return;
		}
		
		float timeShown = Time.realtimeSinceStartup - m_showTime;
		
		if(IsOnScreen()) {
			// The bubble stays while on screen and under showTimeMax; otherwise it hides once
			// showTimeMin has passed.
			if(!m_shown || timeShown < showTimeMax) {
				if(!m_shown) {
					m_hintBubbleInstance = TransformUtils.Instantiate(hintBubble, transform);
					m_hintBubbleInstance.HintTitle = hintTitle;
					m_hintBubbleInstance.HintTexture = hintTexture;
					m_hintBubbleInstance.followTarget = followTarget;
					m_shown = true;
					m_showTime = Time.realtimeSinceStartup;
				}
				
				return;
			}
		}
		
		if(m_hintBubbleInstance) {
			if(timeShown > showTimeMin) {
				m_hintBubbleInstance.Hide();
				m_hiding = true;
			}
		}
		else if(followTarget) {
			transform.position = followTarget.position;
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "gizmo_hintpopup.png");
	}
}
