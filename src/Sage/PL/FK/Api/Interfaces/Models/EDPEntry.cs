using System;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// An entry of the tax register (EDP) of a document.
    /// </summary>
    public class EDPEntry
    {
        public EDPCategory Category { get; set; }
        public DateTime Date { get; set; }
        public double Amount { get; set; }
        /// <summary>
        /// 1 when the entry was settled after the accounting year.
        /// </summary>
        public int SettledAfterAccYear { get; set; }
        public int DocumentID { get; set; }
        public int DocumentYearID { get; set; }
    }
}
