using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// A declaration as the JPK module sees it: its template and period.
    /// </summary>
    public interface IDeclarationRepository
    {
        Declaration GetDeclaration(int declarationId);
    }
}
