/*
 * Fades and pulses a glow by driving a material color and the object's uniform scale through
 * Hidden, Showing, Active and Hiding states. Show and Hide only switch state. Update advances each
 * state on real time, so it ignores Time.timeScale, and it deactivates the object when hiding
 * ends.
 */
using UnityEngine;

public class UIGlowingPaw : MonoBehaviour
{
	private Material m_material;
	
	public string colorName = "_TintColor";
	public float fadeInDuration = 0.5f;
	public float fadeOutDuration = 0.25f;
	public float pulseFrequency = 1.0f;
	public Color minColor = new Color(1, 1, 1, 0.5f);
	public Color maxColor = new Color(1, 1, 1, 1);
	public float minScaleRatio = 0.85f;
	public float maxScaleRatio = 1.15f;
	
	private State m_state;
	private float m_stateTimer;
	private float m_lastUpdateTime;
	private Color m_hideStartColor;
	private float m_initialScale;
	private float m_hideStartScaleRatio;
	
	public void Show()
	{
		if (m_state != State.Showing && m_state != State.Active)
		{
			m_state = State.Showing;
			m_stateTimer = 0;
			gameObject.active = true;
		}
	}
	
	public void Hide()
	{
		if (m_state != State.Hidden && m_state != State.Hiding)
		{
			m_state = State.Hiding;
			m_stateTimer = 0;
			m_hideStartColor = m_material.GetColor(colorName);
			// Storing scale as a ratio of the starting scale lets the fade-out grow from wherever
			// the pulse left it.
			m_hideStartScaleRatio = transform.localScale.x / m_initialScale;
		}
		else
		{
			// Calling Hide while already hidden or hiding switches the object off at once, cutting
			// any fade short.
			gameObject.active = false;
		}
	}
	
	private void OnEnable()
	{
		m_material = renderer.material;
		m_material.SetColor(colorName, new Color(0, 0, 0, 0));
		// Resetting the clock keeps time spent disabled out of the first timer step.
		m_lastUpdateTime = Time.realtimeSinceStartup;
	}
	
	private void Awake()
	{
		m_initialScale = transform.localScale.x;
	}
	
	private void Update()
	{
		m_stateTimer += Time.realtimeSinceStartup - m_lastUpdateTime;
		m_lastUpdateTime = Time.realtimeSinceStartup;
		
		switch (m_state)
		{
		case State.Showing:
			if (m_stateTimer < fadeInDuration)
			{
				float t = m_stateTimer / fadeInDuration;
				m_material.SetColor(colorName, Color.Lerp(new Color(0, 0, 0, 0), maxColor, t));
				// Scale runs from maxScaleRatio down to minScaleRatio as t goes from 0 to 1, so
				// the glow shrinks while it brightens.
				transform.localScale = Vector3.one * (m_initialScale * Mathf.Lerp(minScaleRatio, maxScaleRatio, 1 - t));
			}
			else
			{
				m_material.SetColor(colorName, maxColor);
				transform.localScale = Vector3.one * (m_initialScale * minScaleRatio);
				m_state = State.Active;
				m_stateTimer = 0;
			}
			break;
		case State.Active:
			// This cosine pulse takes 2 seconds per cycle at frequency 1. At timer 0 the glow is
			// brightest and smallest. At timer 1 it is dimmest and largest.
			float pulseC = Mathf.Cos(m_stateTimer * pulseFrequency * Mathf.PI) * 0.5f + 0.5f;
			m_material.SetColor(colorName, Color.Lerp(minColor, maxColor, pulseC));
			transform.localScale = Vector3.one * (m_initialScale * Mathf.Lerp(minScaleRatio, maxScaleRatio, 1 - pulseC));
			break;
		case State.Hiding:
			if (m_stateTimer < fadeOutDuration)
			{
				float t = m_stateTimer / fadeOutDuration;
				m_material.SetColor(colorName, Color.Lerp(m_hideStartColor, new Color(0, 0, 0, 0), t));
				transform.localScale = Vector3.one * (m_initialScale * Mathf.Lerp(m_hideStartScaleRatio, maxScaleRatio, t));
			}
			else
			{
				m_state = State.Hidden;
				m_stateTimer = 0;
				gameObject.active = false;
			}
			break;
		}
	}
	
	enum State
	{
		Hidden,
		Showing,
		Active,
		Hiding
	}
}
