/*
 * Hands out the smallest positive instance number not in use and frees it again on Decrement. The
 * shared list is locked for each call; freeing a number that is not in the list does nothing.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces;

namespace Sage.PL.FK.Api.ApplicationLayer.Implementations
{
	public class InstancesRegistry : IInstancesRegistry
	{
		private List<int> list = new List<int>();

		public int Increment()
		{
			lock (list)
			{
				var guessNextNumber = GuessNextNumber();
				list.Add(guessNextNumber);
				return guessNextNumber;
			}
		}

		public void Decrement(int instanceNumber)
		{
			lock (list)
				list.Remove(instanceNumber);
		}


		private int GuessNextNumber()
		{
			int guessNextNumber;
			lock (list)
			{
				list.Sort();
				// After sorting, the first index i with list[i] > i + 1 marks a gap: {1, 2, 4}
				// gives 3, and with no gap the result is Count + 1.
				for (guessNextNumber = 0; guessNextNumber < list.Count; guessNextNumber++)
				{
					if (list[guessNextNumber] > guessNextNumber + 1)
						return guessNextNumber = guessNextNumber + 1;
				}
				return guessNextNumber = guessNextNumber + 1;
			}
		}
	}
}
