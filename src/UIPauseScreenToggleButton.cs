/*
 * Adds an on/off image to the click button; each click plays the effect and flips Toggled, whose
 * setter shows or hides toggleObject.
 */
using UnityEngine;

public class UIPauseScreenToggleButton : UIPauseScreenButton
{
	public GameObject toggleObject;

	private bool m_toggled;
	
	public override void OnClick()
	{
		base.OnClick();
		
		Toggled = !Toggled;
	}
	
	public bool Toggled
	{
		get
		{
			return m_toggled;
		}
		set
		{
			m_toggled = value;
			toggleObject.SetActiveRecursively(value);
		}
	}
	
	protected override void Start()
	{
		base.Start();
		// Applies a Toggled value set before Start ran.
		toggleObject.SetActiveRecursively(m_toggled);
	}
}
