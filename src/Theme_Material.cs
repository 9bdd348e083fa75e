/*
 * On enable, puts the color texture, and the alpha texture if one is set, onto the material.
 */
using UnityEngine;

public class Theme_Material : MonoBehaviour
{
	public Material material;
	public Texture colorTexture;
	public Texture alphaTexture;
	
	public void OnEnable()
	{
		material.SetTexture("_MainTex", colorTexture);
		if (alphaTexture)
			material.SetTexture("_AlphaTex", alphaTexture);
	}
}
