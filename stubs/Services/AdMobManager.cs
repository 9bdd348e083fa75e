// Stands in for the ads and in-app billing service (an ad banner plus the upgrade purchase).
// A plain stand-in: nothing is shown or bought. The banner is just a flag and a height in pixels
// that the host may set, and billing always answers unpaid.
using UnityEngine;

public class AdMobManager : MonoBehaviour
{
	public static AdMobManager Instance;
	
	public bool adShowing = true;
	public float height = 50.0f;
	
	public bool AdShowing
	{
		get { return adShowing; }
	}
	
	public float Height
	{
		get { return height; }
	}
	
	/// <summary>
	/// The purchase never goes through.
	/// </summary>
	public void Upgrade()
	{
		Debug.Log("AdMobManager: Upgrade - not paid");
	}
	
	/// <summary>
	/// There is never a purchase to restore.
	/// </summary>
	public void RestoreTransactions()
	{
		Debug.Log("AdMobManager: RestoreTransactions - nothing to restore");
	}
	
	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
