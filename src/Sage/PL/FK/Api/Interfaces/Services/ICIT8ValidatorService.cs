/*
 * Validates the CITWZ sums of one declaration and returns an int.
 */
namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface ICIT8ValidatorService
    {
        int ValidateCITWZSums(int declarationID);
    }
}
