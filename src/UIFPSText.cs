/*
 * Shows level name, frame rate with its low and high marks, and level time at viewportPos of an
 * enabled camera, blanking when finished or when time is scaled.
 */
using UnityEngine;

public class UIFPSText : MonoBehaviour
{
	private SpriteText m_textMesh;
	private float m_minFPS = 30;
	private float m_maxFPS = 30;
	
	public Vector3 viewportPos = new Vector3(0.75f, -0.75f, 10.0f);
	
	private void Awake()
	{
		m_textMesh = GetComponent<SpriteText>();
	}
	
	private void LateUpdate()
	{
		if (!GameManager.Instance.Finished && Time.timeScale == 1)
		{
			float framesPerSecond = 1 / Time.smoothDeltaTime;
			
			float speed = 0.2f;
			
			// The low mark drops at once to a new minimum but climbs back by only 0.2 times
			// deltaTime of the gap per frame.
			if (framesPerSecond < m_minFPS)
			{
				m_minFPS = framesPerSecond;
			}
			else
			{
				m_minFPS = Mathf.Lerp(m_minFPS, framesPerSecond, speed * Time.deltaTime);
			}
			
			// Readings of 1000 fps or more never touch the high mark.
			if (framesPerSecond < 1000)
			{
				//	Theshold
				if (framesPerSecond > m_maxFPS)
				{
					m_maxFPS = framesPerSecond;
				}
				else
				{
					m_maxFPS = Mathf.Lerp(m_maxFPS, framesPerSecond, speed * Time.deltaTime);
				}
			}
			
			m_textMesh.Text = string.Format("{0} - {1:00} fps ({2:00}-{3:00}) {4:00} seconds", 
				Application.loadedLevelName, (int)framesPerSecond, (int)m_minFPS, (int)m_maxFPS, GameManager.Instance.LevelTime);
			
			// Each enabled camera moves the text in turn, so the last one in the list decides.
			foreach (Camera c in Camera.allCameras)
			{
				if (c.enabled)
				{
					transform.position = c.ViewportToWorldPoint(viewportPos);
				}
			}
		}
		else
		{
			m_textMesh.Text = string.Empty;
		}
	}
}
