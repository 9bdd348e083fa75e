using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the spider webs spun during the level as links between the orbit targets they join, so
/// a spider can walk a web that is already there.
/// </summary>
public class AISpiderWebNavGraph : MonoBehaviour
{
	public static AISpiderWebNavGraph Instance;

	private class SpiderWebLink
	{
		public SpiderWeb spiderWeb;
		public OrbitTarget start;
		public OrbitTarget end;
	}

	private List<SpiderWebLink> m_links = new List<SpiderWebLink>();

	public void LinkSpiderWeb(SpiderWeb spiderWeb, OrbitTarget start, OrbitTarget end)
	{
		SpiderWebLink link = new SpiderWebLink();
		link.spiderWeb = spiderWeb;
		link.start = start;
		link.end = end;
		m_links.Add(link);
	}

	/// <summary>
	/// An unbroken web joining the two targets, spun either way, or null.
	/// </summary>
	public SpiderWeb FindSpiderWeb(OrbitTarget a, OrbitTarget b)
	{
		foreach (SpiderWebLink link in m_links)
		{
			if (link.spiderWeb && link.spiderWeb.Active && ((link.start == a && link.end == b) || (link.start == b && link.end == a)))
			{
				return link.spiderWeb;
			}
		}
		return null;
	}

	private void Awake()
	{
		Instance = this;
	}
}
