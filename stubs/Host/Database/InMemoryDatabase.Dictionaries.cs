// The dictionaries' tables of the in-memory database.
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<VatRegisterDefinitionDTO> VatRegisterDefinitions { get; } = new List<VatRegisterDefinitionDTO>();
    }
}
