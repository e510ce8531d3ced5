// Stand-in for the FK declaration data repository: the stored field values of a declaration.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class DeclarationDataRepository : IDeclarationDataRepository
    {
        private readonly InMemoryDatabase db;

        public DeclarationDataRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<DeclarationFieldValueDTO> ReadDeclarationFieldsValues(int declarationId)
        {
            return Fields(declarationId).Select(f => new DeclarationFieldValueDTO
            {
                FieldNumber = f.FieldNumber,
                StringValue = f.StringValue,
                AmountValue = (decimal)(f.AmountValue ?? 0),
                IsAmount = f.AmountValue.HasValue,
                DateValue = f.DateValue,
                CheckValue = f.CheckValue,
                IntegerValue = f.IntegerValue
            }).ToList();
        }

        public IEnumerable<DeclarationDataFieldDTO> ReadDeclarationFields(int declarationId)
        {
            return Fields(declarationId).Select(f => new DeclarationDataFieldDTO
            {
                FieldNumber = f.FieldNumber,
                StringValue = f.StringValue,
                AmountValue = f.AmountValue ?? 0,
                DateValue = f.DateValue,
                CheckValue = f.CheckValue ?? 0,
                IntegerValue = f.IntegerValue ?? 0,
                Description = f.Description
            }).ToList();
        }

        private IEnumerable<DeclarationField> Fields(int declarationId)
        {
            return db.DeclarationFields.Where(f => f.DeclarationId == declarationId).OrderBy(f => f.FieldNumber);
        }
    }
}
