/*
 * Exposes one fixed operation GUID as the module right to check.
 */
using System;
using Sage.PL.Database.Interfaces;

namespace Sage.PL.FK.Api.ApplicationLayer.Implementations
{
	public class FkModuleRightToCheck : IModuleRightToCheck
	{
		public Guid OperationGuid => new Guid("{73707092-0039-4e3f-8885-83C81D02812C}");
	}
}
