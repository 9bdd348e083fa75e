using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the spider webs spun during the level as links between the orbit targets they join.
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

	private void Awake()
	{
		Instance = this;
	}
}
