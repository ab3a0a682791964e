/*
 * Carries a progress range and current value as event data, all fixed at construction.
 */
using System;

namespace digiCentral
{
	public class ProgressEventArgs : EventArgs
	{

		public int Minimum { get; private set; }

		public int Maximum { get; private set; }

		public int Value { get; private set; }

		public ProgressEventArgs(int minimum, int maximum, int value)
		{
			Minimum = minimum;
			Maximum = maximum;
			Value = value;
		}

	}
}
