// Stand-in for the metadata module's description of an operation on a data path.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class DataOperation
    {
        public DataOperation(string dataXPath, string name, string[] details = null)
        {
            DataXPath = dataXPath;
            Name = name;
            Details = details;
        }

        public string DataXPath { get; }
        public string Name { get; }
        public string[] Details { get; }
    }
}
