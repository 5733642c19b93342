// Stand-in for the Unity engine: AnimationCurve, Keyframe and WrapMode (maths only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1,
	}

	[Serializable]
	public struct Keyframe
	{
		private float m_Time;
		private float m_Value;
		private float m_InTangent;
		private float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time
		{
			get => m_Time;
			set => m_Time = value;
		}

		public float value
		{
			get => m_Value;
			set => m_Value = value;
		}

		public float inTangent
		{
			get => m_InTangent;
			set => m_InTangent = value;
		}

		public float outTangent
		{
			get => m_OutTangent;
			set => m_OutTangent = value;
		}
	}

	// Evaluates between keys with cubic Hermite segments built from the key tangents (as Unity does);
	// keys made by Linear() have tangents equal to the slope, so that curve is exactly linear.
	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		private List<Keyframe> m_Keys = new List<Keyframe>();

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get => m_Keys.ToArray();
			set
			{
				m_Keys = value != null ? new List<Keyframe>(value) : new List<Keyframe>();
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length => m_Keys.Count;

		public Keyframe this[int index] => m_Keys[index];

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		// Returns the index of the new key, or -1 if a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < key.time)
			{
				index++;
			}
			if (index < m_Keys.Count && m_Keys[index].time == key.time)
			{
				return -1;
			}
			m_Keys.Insert(index, key);
			return index;
		}

		public int MoveKey(int index, Keyframe key)
		{
			Keyframe old = m_Keys[index];
			m_Keys.RemoveAt(index);
			int newIndex = AddKey(key);
			if (newIndex < 0)
			{
				m_Keys.Insert(index, old);
				return index;
			}
			return newIndex;
		}

		public void RemoveKey(int index)
		{
			m_Keys.RemoveAt(index);
		}

		public void ClearKeys()
		{
			m_Keys.Clear();
		}

		/// <summary>
		/// The weight argument is ignored in this stub: the key's tangents are set to the slope
		/// between its neighbours, whereas Unity's SmoothTangents takes the weight into account.
		/// </summary>
		public void SmoothTangents(int index, float weight)
		{
			if (index <= 0 || index >= m_Keys.Count - 1)
			{
				return;
			}
			Keyframe prev = m_Keys[index - 1];
			Keyframe next = m_Keys[index + 1];
			Keyframe key = m_Keys[index];
			float dt = next.time - prev.time;
			float slope = dt != 0f ? (next.value - prev.value) / dt : 0f;
			key.inTangent = slope;
			key.outTangent = slope;
			m_Keys[index] = key;
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1)
			{
				return m_Keys[0].value;
			}

			float start = m_Keys[0].time;
			float end = m_Keys[count - 1].time;
			float duration = end - start;

			if (time < start)
			{
				time = WrapTime(time, start, duration, preWrapMode);
			}
			else if (time > end)
			{
				time = WrapTime(time, start, duration, postWrapMode);
			}

			if (time <= start)
			{
				return m_Keys[0].value;
			}
			if (time >= end)
			{
				return m_Keys[count - 1].value;
			}

			int i = 0;
			while (i < count - 2 && time >= m_Keys[i + 1].time)
			{
				i++;
			}
			return EvaluateSegment(m_Keys[i], m_Keys[i + 1], time);
		}

		private static float WrapTime(float time, float start, float duration, WrapMode mode)
		{
			if (duration <= 0f)
			{
				return start;
			}
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, duration);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, duration);
				default:
					return time;
			}
		}

		private static float EvaluateSegment(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k0.value;
			}
			float m0 = k0.outTangent;
			float m1 = k1.inTangent;
			if (float.IsInfinity(m0) || float.IsInfinity(m1))
			{
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, tangent),
				new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, 0f),
				new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public bool Equals(AnimationCurve other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (m_Keys.Count != other.m_Keys.Count || preWrapMode != other.preWrapMode || postWrapMode != other.postWrapMode)
			{
				return false;
			}
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (!m_Keys[i].Equals(other.m_Keys[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object obj) => Equals(obj as AnimationCurve);

		public override int GetHashCode() => m_Keys.Count.GetHashCode();
	}
}
