/*
 * Plain serializable data for one sprite-sheet animation: region, grid, frames, playback rate,
 * sounds.
 */
using UnityEngine;

[System.Serializable]
public class SpriteAnimation
{
	public string name;
	public Rect rect = new Rect(0f, 0f, 32f, 32f);
	public int columns = 4;
	public int rows = 1;
	public int frameCount = 4;
	public int initialFrame = 0;
	public float fps = 4f;
	public AudioClip[] frameSounds;
}
