// Stand-in for the Unity engine's legacy animation (Animation, AnimationState, AnimationClip,
// AnimationEvent, AnimationCurve): a plain replacement written for this project. The art is absent:
// a clip has a length, may move or scale a child along simple curves, and its events call methods
// by name on the object when play passes their time, so the scripts' animation-driven flow runs.
// Clips play once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>A curve through its keys, straight between them.</summary>
	public sealed class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time < keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public sealed class AnimationClip : Object
	{
		internal class Curve
		{
			public string path;
			public string property;
			public AnimationCurve curve;
		}

		public float length = 1;
		internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
		internal readonly List<Curve> m_curves = new List<Curve>();

		public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }

		/// <summary>Animates a Transform's localPosition or localScale component ("localScale.x")
		/// on the object at relativePath ("" for the animated object itself).</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			m_curves.Add(new Curve { path = relativePath, property = propertyName, curve = curve });
		}

		internal void Sample(Transform root, float time)
		{
			foreach (Curve c in m_curves)
			{
				Transform target = root;
				foreach (string part in c.path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
					target = target == null ? null : target.Find(part);
				if (target == null) continue;
				bool scale = c.property.StartsWith("localScale");
				Vector3 v = scale ? target.localScale : target.localPosition;
				float value = c.curve.Evaluate(time);
				switch (c.property[c.property.Length - 1])
				{
					case 'x': v.x = value; break;
					case 'y': v.y = value; break;
					default: v.z = value; break;
				}
				if (scale) target.localScale = v;
				else target.localPosition = v;
			}
		}
	}

	[Serializable]
	public sealed class AnimationState
	{
		internal AnimationClip m_clip;
		public bool enabled;
		public float time;
		public float speed = 1;

		public AnimationClip clip { get { return m_clip; } }
		public string name { get { return m_clip.name; } }
		public float length { get { return m_clip.length; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public bool playAutomatically = true;
		List<AnimationState> m_states = new List<AnimationState>();
		List<string> m_queue = new List<string>();
		AnimationClip m_clip, m_setClip;
		[NonSerialized] bool m_autoPlayed;

		/// <summary>The default clip. Set, it plays by itself when the object first runs, if
		/// playAutomatically; the first clip added stands in for Play() when none was set.</summary>
		public AnimationClip clip
		{
			get { return m_clip; }
			set { m_clip = m_setClip = value; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			clip.name = newName;
			m_states.Add(new AnimationState { m_clip = clip });
			if (m_clip == null) m_clip = clip;
		}

		public AnimationState this[string name]
		{
			get { return m_states.Find(s => s.name == name); }
		}

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }

		public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play() { return clip != null && Play(clip.name); }

		/// <summary>Plays the clip from its start and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null || !gameObject.active) return false;
			foreach (AnimationState s in m_states) s.enabled = false;
			m_queue.Clear();
			state.enabled = true;
			state.time = 0;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>Plays the clip once the ones playing now have ended.</summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return null;
			if (isPlaying) m_queue.Add(animation);
			else Play(animation);
			return state;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.enabled = false;
				s.time = 0;
			}
			m_queue.Clear();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.enabled = false;
			s.time = 0;
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states) s.time = 0;
		}

		internal void Tick(float dt)
		{
			if (!m_autoPlayed)
			{
				m_autoPlayed = true;
				if (playAutomatically && m_setClip != null && !isPlaying) Play(m_setClip.name);
			}
			foreach (AnimationState s in m_states.ToArray())
			{
				if (!s.enabled) continue;
				float before = s.time;
				s.time += dt * s.speed;
				foreach (AnimationEvent e in s.m_clip.m_events)
					if (before < e.time && s.time >= e.time || (before == 0 && e.time == 0 && s.time > 0))
						gameObject.SendMessage(e.functionName);
				s.m_clip.Sample(transform, Mathf.Min(s.time, s.length));
				if (s.time < s.length) continue;
				s.enabled = false;
				s.time = 0;
				if (m_queue.Count > 0 && !isPlaying)
				{
					string next = m_queue[0];
					m_queue.RemoveAt(0);
					AnimationState queued = this[next];
					queued.enabled = true;
					queued.time = 0;
				}
			}
		}
	}
}
