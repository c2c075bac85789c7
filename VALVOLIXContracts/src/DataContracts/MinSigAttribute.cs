/*
 * Attribute usable on any target that stores the integer given to its constructor and exposes it
 * through Value.
 */
using System;

namespace VALVOLIX.Contracts.DataContracts
{
	[AttributeUsage(AttributeTargets.All)]
	public class MinSigAttribute : Attribute
	{
		private readonly int value;
		public MinSigAttribute(int value)
		{
			this.value = value;
		}

		public int Value
		{
			get { return this.value; }
		}
	}
}
