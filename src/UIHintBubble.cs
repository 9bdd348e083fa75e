/*
 * Shows a titled hint bubble with an optional texture. The bubble tilts to the camera pitch, spins
 * slowly about the follow camera's view axis and tracks an optional target. It plays show and hide
 * sounds only when sound effects are on.
 */
using UnityEngine;

public class UIHintBubble : MonoBehaviour
{
	public float initialRotation = 15.0f;
	public float rotationSpeed = 15.0f;
	private float m_rotationSpeed;
	
	public MultiText hintTitle;
	public MeshRenderer hintMeshRenderer;
	
	public Transform followTarget;
	
	public AudioClip showSound;
	public AudioClip hideSound;
	
	public Texture HintTexture
	{
		set
		{
			// A null texture leaves the current one in place.
			if (value)
			{
				hintMeshRenderer.material.mainTexture = value;
			}
		}
	}
	
	public string HintTitle
	{
		set
		{
			hintTitle.Text = value;
		}
	}
	
	public void OnShowAnimationComplete()
	{
	}
	
	public void Hide()
	{
		animation.Play("UIHintBubble_Hide");
		if (SoundManager.Instance.SFXEnabled)
		{
			audio.PlayOneShot(hideSound);
		}
	}
	
	private void Start()
	{
		transform.eulerAngles = new Vector3(
			GameSettings.Instance.cameraPitch - 90,
			Random.Range(-initialRotation, initialRotation),
			0);
		// The speed is stored in radians for the RotateAround call in LateUpdate.
		m_rotationSpeed = Random.Range(-rotationSpeed, rotationSpeed) * Mathf.Deg2Rad;
		
		
		if (SoundManager.Instance.SFXEnabled)
		{
			audio.PlayOneShot(showSound);
		}
	}
	
	private void LateUpdate()
	{
		transform.RotateAround(ShipFollowCamera.Instance.transform.forward, m_rotationSpeed * Time.deltaTime);
		if (followTarget)
		{
			// Following runs after the spin, so the bubble stays on the target's current position.
			transform.position = followTarget.position;
		}
	}
}
