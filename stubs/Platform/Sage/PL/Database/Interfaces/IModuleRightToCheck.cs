// Stand-in for the database module's right that a module asks to be checked before it opens.
using System;

namespace Sage.PL.Database.Interfaces
{
	public interface IModuleRightToCheck
	{
		Guid OperationGuid { get; }
	}
}
