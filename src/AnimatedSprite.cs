using UnityEngine;

/// <summary>
/// Plays SpriteAnimation clips from a sprite sheet on this object's material, moving the texture
/// offset and scale from frame to frame. A clip loops until another is played; the first clip
/// plays from the start. Rects are in texture pixels, measured from the top left, and frames run
/// left to right, then top to bottom.
/// </summary>
public class AnimatedSprite : MonoBehaviour
{
	public SpriteAnimation[] animations;

	private SpriteAnimation m_animation;
	private float m_time;
	private int m_frame = -1;

	/// <summary>
	/// An unknown name leaves the current clip playing.
	/// </summary>
	public void PlayAnimation(string name)
	{
		foreach (SpriteAnimation spriteAnimation in animations)
		{
			if (spriteAnimation.name == name)
			{
				m_animation = spriteAnimation;
				m_time = 0f;
				m_frame = -1;
				return;
			}
		}
	}

	private void ShowFrame(int frame)
	{
		Material material = renderer.material;
		Texture texture = material.mainTexture;
		Rect rect = m_animation.rect;
		float frameWidth = rect.width / m_animation.columns;
		float frameHeight = rect.height / m_animation.rows;
		int column = frame % m_animation.columns;
		int row = frame / m_animation.columns;
		// Texture coordinates start at the bottom left, so the row is counted down from the top.
		material.mainTextureScale = new Vector2(frameWidth / texture.width, frameHeight / texture.height);
		material.mainTextureOffset = new Vector2((rect.x + column * frameWidth) / texture.width, 1f - (rect.y + (row + 1) * frameHeight) / texture.height);

		// frameSounds is indexed by frame; an empty slot is silent.
		if (frame < m_animation.frameSounds.Length && m_animation.frameSounds[frame] && SoundManager.Instance.SFXEnabled)
		{
			audio.PlayOneShot(m_animation.frameSounds[frame]);
		}
	}

	private void Start()
	{
		// A clip asked for before Start is kept.
		if (m_animation == null && animations.Length > 0)
		{
			m_animation = animations[0];
		}
	}

	private void Update()
	{
		if (m_animation == null)
		{
			return;
		}
		m_time += Time.deltaTime;
		int frame = (m_animation.initialFrame + (int)(m_time * m_animation.fps)) % m_animation.frameCount;
		if (frame != m_frame)
		{
			m_frame = frame;
			ShowFrame(frame);
		}
	}
}
