/*
 * Gives the object a random spin about its vertical axis that eases toward zero.
 */
using UnityEngine;

public class UICenterText : MonoBehaviour
{
	public SpriteText text;
	float m_randomRotationSpeed;
	
	public float rotationSpeed = 10.0f;
	public float rotationDamping = 2.0f;
	public float punchScale = 0.25f;
	
	private void Start()
	{
		// The range spans both signs, so the spin direction is random too.
		m_randomRotationSpeed = Random.Range(-rotationSpeed, rotationSpeed);
	}
	
	private void Update()
	{
		transform.Rotate(0, m_randomRotationSpeed * Time.deltaTime, 0);
		// Speed decays by rotationDamping times deltaTime of itself each frame: damping 2 at 60
		// fps removes about 3% per frame.
		m_randomRotationSpeed = Mathf.Lerp(m_randomRotationSpeed, 0, rotationDamping * Time.deltaTime);
		
	}
}
