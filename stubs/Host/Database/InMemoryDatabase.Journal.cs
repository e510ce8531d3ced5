// The opening balances of the accounts; contractors, employees, tax offices and dictionary elements.
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        /// <summary>
        /// The balance each account opens its year with.
        /// </summary>
        public List<OpeningBalance> OpeningBalances { get; } = new List<OpeningBalance>();

        public List<Contractor> Contractors { get; } = new List<Contractor>();

        public List<EmployeeShortDTO> Employees { get; } = new List<EmployeeShortDTO>();

        public List<TaxOfficeShortDTO> TaxOffices { get; } = new List<TaxOfficeShortDTO>();

        public List<DictionaryElement> DictionaryElements { get; } = new List<DictionaryElement>();

        public class OpeningBalance
        {
            public int YearId { get; set; }
            public int Synt { get; set; }
            public int Poz1 { get; set; }
            public int Poz2 { get; set; }
            public int Poz3 { get; set; }
            public int Poz4 { get; set; }
            public int Poz5 { get; set; }
            public decimal Wn { get; set; }
            public decimal Ma { get; set; }
        }

        public class Contractor
        {
            public int Position { get; set; }
            public string Name { get; set; }
            public string Nip { get; set; }
        }
    }
}
