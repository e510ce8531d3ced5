/*
 * Increment returns an instance number, and Decrement takes such a number back.
 */
namespace Sage.PL.FK.Api.Interfaces
{
	public interface IInstancesRegistry
	{
		int Increment();
		void Decrement(int instanceNumber);
	}
}
