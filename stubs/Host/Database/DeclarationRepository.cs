// Stand-in for the FK declaration repository in the JPK module's view: a declaration's template and period.
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace FK.Host.Database
{
    public class DeclarationRepository : IDeclarationRepository
    {
        private readonly InMemoryDatabase db;

        public DeclarationRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public Declaration GetDeclaration(int declarationId)
        {
            var declaration = db.Declarations.FirstOrDefault(d => d.Id == declarationId);
            if (declaration == null)
                return null;
            return new Declaration
            {
                Template = db.DeclarationTemplates.FirstOrDefault(t => t.DeclarationId == declarationId)?.Template,
                Period = declaration.PeriodDate
            };
        }
    }
}
