/*
 * Accumulates a float score, either by fixed amounts or by rewards that fall off linearly with
 * distance from a target value.
 */
using System;

namespace Fortius
{
	public class ScoreCounter
	{
		private float m_Score = 0;

		public ScoreCounter()
		{
		}

		public float AddConstant(float Value)
		{
			m_Score += Value;
			return Value;
		}

		public float AddLinear(float Value, float Mean, float Distance, float Scale)
		{
			float v = Math.Abs(Mean - Value);
			if(v > Distance)
				return 0;
			// Example: Mean 10, Distance 4, Scale 2, Value 11 gives v 1, then 0.75, and 1.5 is
			// added.
			v = 1 - (v / Distance);
			v *= Scale;
			m_Score += v;
			return v;
		}

		public void Reset()
		{
			m_Score = 0;
		}

		public float GetScore()
		{
			return m_Score;
		}
	}
}
