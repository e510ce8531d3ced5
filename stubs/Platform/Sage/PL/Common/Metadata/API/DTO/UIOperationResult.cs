// Stand-in for the metadata API's UI operation result: the changed metadata XML.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class UIOperationResult
    {
        public UIOperationResult(ExecuteUIOperationArgs args, string uiMetadata)
        {
            Args = args;
            UIMetadata = uiMetadata;
        }

        public ExecuteUIOperationArgs Args { get; }
        public string UIMetadata { get; }
    }
}
