using UnityEngine;

/// <summary>
/// The level intro camera: waits startDelay, glides over moveTime seconds from where it starts to
/// look at the pivot from distance units back along its view, then reports Finished and releases
/// the input that GameManager.Begin locked. A PuzzleIntroCamera on the same object moves the camera
/// instead, and the cutscene finishes with it.
/// </summary>
public class CutsceneCamera : MonoBehaviour
{
	public static CutsceneCamera Instance;
	
	public Transform pivot;
	
	public float distance = 50.0f;
	public float startDelay = 1.0f;
	public float moveTime = 3.0f;
	
	private Vector3 m_startPosition;
	private float m_time;
	private bool m_finished;
	private PuzzleIntroCamera m_puzzleIntroCamera;
	
	public bool Finished
	{
		get { return m_finished; }
	}
	
	public void Skip()
	{
		m_time = startDelay + moveTime;
		Move();
		Finish();
	}
	
	private void Move()
	{
		if (pivot && !m_puzzleIntroCamera)
		{
			// Eases in and out: t runs 0 to 1 over moveTime after the delay.
			float t = Mathf.Clamp((m_time - startDelay) / moveTime, 0.0f, 1.0f);
			t = t * t * (3.0f - 2.0f * t);
			transform.position = Vector3.Lerp(m_startPosition, pivot.position - transform.forward * distance, t);
		}
	}
	
	private void Finish()
	{
		m_finished = true;
		GameInputManager.Instance.InputLocked = false;
	}
	
	void Awake()
	{
		Instance = this;
		m_startPosition = transform.position;
		m_puzzleIntroCamera = GetComponent<PuzzleIntroCamera>();
	}
	
	void Update()
	{
		if (m_finished)
		{
			return;
		}
		
		m_time += Time.deltaTime;
		Move();
		
		if (m_puzzleIntroCamera ? m_puzzleIntroCamera.Finished : m_time >= startDelay + moveTime)
		{
			Finish();
		}
	}
}
