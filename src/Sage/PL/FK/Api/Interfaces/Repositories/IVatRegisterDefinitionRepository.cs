/*
 * Reads all VAT register definitions, or through ReadAllNonBlokcingVatRegisterDefinitions a second
 * list.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	public interface IVatRegisterDefinitionRepository
	{
		IList<VatRegisterDefinitionDTO> ReadAllVatRegisterDefinitions();
		IList<VatRegisterDefinitionDTO> ReadAllNonBlokcingVatRegisterDefinitions();
	}
}
