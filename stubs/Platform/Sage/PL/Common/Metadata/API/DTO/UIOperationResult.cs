// Stand-in for the metadata API's UI operation result: the changed metadata XML.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class UIOperationResult
    {
        public UIOperationResult(ExecuteUIOperationArgs args, string uiMetadata)
        {
            UIMetadata = uiMetadata;
        }

        public string UIMetadata { get; }
    }
}
