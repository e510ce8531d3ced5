// Stand-in for the metadata module's work-parameters service.
namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IWorkParametersService
    {
        object GetWorkParameterValue(string id);
    }
}
