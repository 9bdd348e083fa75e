// Stand-in for the Unity engine's API (MonoBehaviour, coroutines, Invoke): a plain replacement
// written for this project. Coroutines and Invoke run on the engine stand-in's simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_onEnabled;
		[NonSerialized] internal bool m_deferred;
		[NonSerialized] internal List<Coroutine> m_coroutines = new List<Coroutine>();

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }

		/// <summary>Runs the routine up to its first yield at once, as the engine does.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Engine.FindMethod(GetType(), methodName, 0);
			return StartCoroutine((IEnumerator)method.Invoke(this, null), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { m_routine = routine, m_name = name, m_owner = this };
			m_coroutines.Add(co);
			Engine.AddCoroutine(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_coroutines.ToArray())
				if (co.m_name == methodName) co.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines.ToArray()) co.Stop();
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_routine;
		internal string m_name;
		internal MonoBehaviour m_owner;
		internal bool m_done;
		object m_wait;
		float m_resumeTime;
		int m_frame;

		internal void Stop()
		{
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}

		internal bool Ready
		{
			get
			{
				if (m_wait is WaitForSeconds) return Time.time >= m_resumeTime;
				if (m_wait is WWW www) return www.WaitUntilDone();
				if (m_wait is Coroutine co) return co.m_done;
				return Time.frameCount > m_frame;
			}
		}

		internal void Step()
		{
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Stop();
				return;
			}
			m_wait = m_routine.Current;
			m_frame = Time.frameCount;
			if (m_wait is WaitForSeconds w) m_resumeTime = Time.time + w.m_seconds;
			if (m_wait is IEnumerator nested) m_wait = m_owner.StartCoroutine(nested);
		}
	}
}
