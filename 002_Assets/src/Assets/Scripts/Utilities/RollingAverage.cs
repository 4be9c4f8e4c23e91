/*
 * Keeps the mean of the last N samples in a fixed ring buffer, pre-filled with a start value so
 * early averages lean toward it.
 */
using System;
using System.Linq;

namespace Assets.Scripts.Utilities
{
	public class RollingAverage
	{
		private float[] samples;
		private int index;
		private float startValue;

		public RollingAverage(int numSamples, float startValue)
		{
			if (numSamples <= 0)
			{
				throw new ArgumentOutOfRangeException("numSamples", "numSamples can't be negative or 0.");
			}
			this.samples = new float[numSamples];
			this.startValue = startValue;
			InitializeSamples(startValue);
		}

		public float Average
		{
			get
			{
				// Before any sample is added the start value is returned; with 4 slots of 10,
				// adding 2 gives (2+10+10+10)/4 = 8.
				if (index == 0)
				{
					return startValue;
				}
				var val =samples.Aggregate(0f, (current, t) => current + t);
				return val / samples.Length;
			}
		}

		public void AddSample(float val)
		{
			samples[(index++) % samples.Length] = val;
		}

		public void ClearSamples()
		{
			this.index = 0;
			this.samples = new float[samples.Length];
		}

		public void InitializeSamples(float v)
		{
			for (int i = 0; i < samples.Length; i++)
			{
				samples[i] = v;
			}
		}
	}
}
