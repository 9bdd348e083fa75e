using UnityEngine;

/// <summary>
/// Purchase prompt with buy, restore and cancel buttons that rotates through its text variants each time it
/// opens.
/// </summary>
public class UIPurchasePopup : UIPopup
{
	[System.Serializable]
	public class Lines
	{
		public string line1;
		public string line2;
		public Material material;
	}

	public Collider buyButton;
	public Collider restoreButton;
	public Collider cancelButton;
	public LayerMask layerMask;
	
	public MultiText multiline1;
	public MultiText multiline2;
	public Renderer image;
	
	public Lines[] lines;

	private void HandleBuyButtonPress()
	{
		AdMobManager.Instance.Upgrade();
		
		Hide();
	}
	
	private void HandleRestoreButtonPress()
	{
		AdMobManager.Instance.RestoreTransactions();
		
		Hide();
	}
	
	private void HandleCancelButtonPress()
	{
		Hide();
	}
	
	/// <summary>
	/// Pause or Back cancels at once; a click only acts when it hits one of the three buttons.
	/// </summary>
	protected override void UpdateInput()
	{
		if (Input.GetButtonDown("Pause") || Input.GetButtonDown("Back"))
		{
			HandleCancelButtonPress();
		
			m_clicking = false;
		
			Hide();
		}
		else if (Input.GetMouseButton(0))
		{
			if (!m_clicking)
			{
				m_clicking = true;
		
				Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask.value))
				{
					if (hit.collider == buyButton)
					{
						HandleBuyButtonPress();
					}
					else if (hit.collider == restoreButton)
					{
						HandleRestoreButtonPress();
					}
					else if (hit.collider == cancelButton)
					{
						HandleCancelButtonPress();
					}
				}
			}
		}
		else
		{
			m_clicking = false;
		}
	}
	
	protected override void Start()
	{
		base.Start();

		// Rotate to the next line on each show
		int index = (PlayerPrefs.GetInt("purchase_popup_index") + 1) % lines.Length;
		
		PlayerPrefs.SetInt("purchase_popup_index", index);
		
		multiline1.Text = lines[index].line1;
		multiline2.Text = lines[index].line2;
		
		image.material = lines[index].material;
	}
		
}
