// Stand-in for the platform's user-operations history: keeps the records it is given.
using System.Collections.Generic;

namespace Sage.PL.Common.Application
{
    /// <summary>
    /// The stub's AddNewRecord keeps seven of the fourteen arguments in Records; field1–4, number,
    /// remarks and details are dropped.
    /// </summary>
    public interface IUserOperationsHistoryService
    {
        void AddNewRecord(string login, string category, string action, string field1, string field2, string field3,
            string field4, string objectName, string description, string moduleCode, int number, string year,
            string remarks, object details);
    }

    public class UserOperationsHistoryService : IUserOperationsHistoryService
    {
        public List<(string Login, string Category, string Action, string ObjectName, string Description, string ModuleCode, string Year)> Records { get; }
            = new List<(string, string, string, string, string, string, string)>();

        public void AddNewRecord(string login, string category, string action, string field1, string field2, string field3,
            string field4, string objectName, string description, string moduleCode, int number, string year,
            string remarks, object details)
        {
            Records.Add((login, category, action, objectName, description, moduleCode, year));
        }
    }
}
