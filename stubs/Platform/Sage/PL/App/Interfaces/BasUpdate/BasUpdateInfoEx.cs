// Stand-in for the application's bas-update notice: one changed row of a table, with its field values.
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces.BasUpdate
{
    public class BasUpdateInfoEx
    {
        public string TableName { get; set; }
        public OperationType Operation { get; set; }
        public int YearId { get; set; }
        public int RecordId { get; set; }
        public Dictionary<string, string> Data { get; set; }

        public bool HasData()
        {
            return Data != null && Data.Count > 0;
        }

        public bool HasField(string name)
        {
            return Data != null && Data.ContainsKey(name);
        }

        public (bool Valid, int Value) FieldToInt(string name)
        {
            return HasField(name) && int.TryParse(Data[name], out var value) ? (true, value) : (false, 0);
        }
    }
}
