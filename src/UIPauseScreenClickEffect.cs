/*
 * Plays a one-off pulse each time the object is enabled. Over transitionDuration real seconds it
 * scales from scaleStart to scaleEnd and tints from white to black, then deactivates itself, ready
 * for the next enable.
 */
using UnityEngine;

public class UIPauseScreenClickEffect : MonoBehaviour
{
	public float scaleStart = 1.0f;
	public float scaleEnd = 2.0f;

	public string colorName = "_TintColor";
	
	public float transitionDuration = 0.5f;

	private Material m_material;

	private float m_transitionStartTime;

	private void Awake()
	{
		// renderer.material gives this object its own material instance, so the tint does not
		// touch shared materials.
		m_material = renderer.material;
	}

	void OnEnable()
	{
		m_transitionStartTime = Time.realtimeSinceStartup;
		
		UpdateTransition(0);
	}
	
	private void UpdateTransition(float ratio)
	{
		float scale = Mathf.Lerp(scaleStart, scaleEnd, ratio);

		transform.localScale = new Vector3(scale, scale, scale);

		Color color = Color.Lerp(Color.white, Color.black, ratio);
		
		m_material.SetColor(colorName, color);
	}
	
	// Update is called once per frame
	void Update ()
	{
		var timeElapsed = Time.realtimeSinceStartup - m_transitionStartTime;
		
		if (timeElapsed > transitionDuration)
		{
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			float ratio = timeElapsed / transitionDuration;
			UpdateTransition(ratio);
		}
	}
}
