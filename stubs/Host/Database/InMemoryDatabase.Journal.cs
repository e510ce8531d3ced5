// The ledger journal: booked and buffered documents with their posting lines as the JPK_KR_PD journal and
// trial balance read them; the opening balances of the accounts; contractors, employees, tax offices and
// dictionary elements.
using System;
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<LedgerDocument> LedgerDocuments { get; } = new List<LedgerDocument>();

        /// <summary>
        /// The balance each account opens its year with.
        /// </summary>
        public List<OpeningBalance> OpeningBalances { get; } = new List<OpeningBalance>();

        public List<Contractor> Contractors { get; } = new List<Contractor>();

        public List<EmployeeShortDTO> Employees { get; } = new List<EmployeeShortDTO>();

        public List<TaxOfficeShortDTO> TaxOffices { get; } = new List<TaxOfficeShortDTO>();

        public List<DictionaryElement> DictionaryElements { get; } = new List<DictionaryElement>();

        /// <summary>
        /// A document: Zrodlo 0 booked, otherwise in the buffer; OkresDK the number of its period in the
        /// year; DataOkr the date of that period; Kontrahent the contractor's position (optionally "-EX").
        /// </summary>
        public class LedgerDocument
        {
            public int Id { get; set; }
            public string Nazwa { get; set; }
            public string DNazwa { get; set; }
            public string Skrot { get; set; }
            public int Numer { get; set; }
            public int Zrodlo { get; set; }
            public int NumerDK { get; set; }
            public int OkresDK { get; set; }
            public DateTime? DataOkr { get; set; }
            public DateTime DataDok { get; set; }
            public DateTime? DataOper { get; set; }
            public DateTime? DataKPKW { get; set; }
            public DateTime DataWpr { get; set; }
            public string Sygnatura { get; set; }
            public string Tresc { get; set; }
            public string NumerKsef { get; set; }
            public string Kontrahent { get; set; }
            public List<PostingLine> Lines { get; } = new List<PostingLine>();
        }

        /// <summary>
        /// A posting line: entry Pozycja, split Rozbicie, account Synt-Poz1..5, Strona 0 debit (Wn) else
        /// credit (Ma), amount, and the foreign-currency amount when Waluta is set.
        /// </summary>
        public class PostingLine
        {
            public short Pozycja { get; set; }
            public int Rozbicie { get; set; }
            public string Opis { get; set; }
            public int? Synt { get; set; }
            public int Poz1 { get; set; }
            public int Poz2 { get; set; }
            public int Poz3 { get; set; }
            public int Poz4 { get; set; }
            public int Poz5 { get; set; }
            public int Strona { get; set; }
            public decimal Kwota { get; set; }
            public decimal Wkwota { get; set; }
            public string Waluta { get; set; }
        }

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
