// The declarations tables of the in-memory database.
using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<EDPEntry> EDPEntries { get; } = new List<EDPEntry>();
        public List<DeclarationDTO> Declarations { get; } = new List<DeclarationDTO>();
        public List<DeclarationField> DeclarationFields { get; } = new List<DeclarationField>();
        public List<DeclarationAttachment> DeclarationAttachments { get; } = new List<DeclarationAttachment>();
        /// <summary>
        /// The JPK template of a declaration ("2" or "3" for CIT-8).
        /// </summary>
        public List<DeclarationTemplate> DeclarationTemplates { get; } = new List<DeclarationTemplate>();
        public List<Country> Countries { get; } = new List<Country>();
        public List<OSSDataRow> OSSData { get; } = new List<OSSDataRow>();
        public List<JpkReportRecord> JpkReportRecords { get; } = new List<JpkReportRecord>();
    }

    /// <summary>
    /// A stored value of a declaration field; only the value of the field's kind is set.
    /// </summary>
    public class DeclarationField
    {
        public int DeclarationId { get; set; }
        public int FieldNumber { get; set; }
        public string StringValue { get; set; }
        public double? AmountValue { get; set; }
        public DateTime? DateValue { get; set; }
        public int? CheckValue { get; set; }
        public int? IntegerValue { get; set; }
        public string Description { get; set; }
    }

    public class DeclarationAttachment
    {
        public int ParentId { get; set; }
        public int DeclarationId { get; set; }
        public DeclarationType DeclarationType { get; set; }
    }

    public class DeclarationTemplate
    {
        public int DeclarationId { get; set; }
        public string Template { get; set; }
    }

    public class OSSDataRow
    {
        public Guid DataGuid { get; set; }
        public OSSDetailedDataDTO Row { get; set; }
    }
}
