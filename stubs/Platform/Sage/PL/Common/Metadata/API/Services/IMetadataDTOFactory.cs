// Stand-in for the metadata module's factory of DTOs from their stored data.
namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IMetadataDTOFactory
    {
        T CreateFromData<T>(string data);
    }
}
