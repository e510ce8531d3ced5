// The documents' tables of the in-memory database: documents (book, buffer, patterns) with their
// ledger entries (read by the document repositories, the JPK_KR_PD journal and the RPD balances), VAT register lines and VAT service and exchange-rate rows, document definitions
// and numbering per year, one-time contractors and the contractor data by year; the company data.
using System;
using System.Collections.Generic;
using System.Reflection;
using Sage.PL.Company.Interfaces.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<DocumentDTO> Documents { get; } = new List<DocumentDTO>();
        public List<AccountingRecordDTO> AccountingRecords { get; } = new List<AccountingRecordDTO>();
        public List<VatRegisterDTO> VatRegisters { get; } = new List<VatRegisterDTO>();
        public List<VatRegisterServiceAndExchangeRateDTO> VatRegisterServicesAndExchangeRates { get; } = new List<VatRegisterServiceAndExchangeRateDTO>();
        public List<DocumentFeaturesDTO> DocumentFeatures { get; } = new List<DocumentFeaturesDTO>();
        public List<DocumentDefinitionDTO> DocumentDefinitions { get; } = new List<DocumentDefinitionDTO>();
        public List<DocumentNumbering> DocumentNumberings { get; } = new List<DocumentNumbering>();
        public List<OneTimeContractorDTO> OneTimeContractors { get; } = new List<OneTimeContractorDTO>();
        public List<DocumentContractorDataDTO> DocumentContractorData { get; } = new List<DocumentContractorDataDTO>();

        /// <summary>
        /// A document with the journal columns no table holds: the dates of the operation, of the cash
        /// report and of the entry, the signature and whether the header names its contractor in the
        /// "-EX" form.
        /// </summary>
        public class JournalDocument : DocumentDTO
        {
            public DateTime? OperationDate { get; set; }
            public DateTime? KpkwDate { get; set; }
            public DateTime EntryDate { get; set; }
            public string Signature { get; set; }
            public bool ExContractor { get; set; }
        }

        /// <summary>
        /// A ledger entry with its own description.
        /// </summary>
        public class JournalRecord : AccountingRecordDTO
        {
            public string Description { get; set; }
        }

        /// <summary>
        /// How the documents of a type are numbered in a year.
        /// </summary>
        public class DocumentNumbering
        {
            public short YearId { get; set; }
            public string Shortcut { get; set; }
            public NumberingTemplateType Type { get; set; }
        }

        /// <summary>
        /// A copy of a row, so that a reader may change what it read without changing the table.
        /// </summary>
        public static T Copy<T>(T row) where T : class
        {
            return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(row, null);
        }

        /// <summary>
        /// The company's data, each version valid from its ValidFrom day.
        /// </summary>
        public List<CompanyDataDTO> CompanyData { get; } = new List<CompanyDataDTO>();
    }
}
