// Stand-in for the eArchive module's description of a changed invoice guid (only passed through).
namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class GuidChange
    {
    }
}
