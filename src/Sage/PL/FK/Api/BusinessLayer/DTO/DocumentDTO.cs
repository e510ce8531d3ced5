using System;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A document header of one year (book, buffer or pattern).
    /// </summary>
    public class DocumentDTO
    {
        public int Id { get; set; }
        public short YearId { get; set; }
        public byte Source { get; set; }
        public string Shortcut { get; set; }
        public DocumentPattern Pattern { get; set; }
        public int Number { get; set; }
        public short? PeriodNumberingTemplateType { get; set; }
        public DateTime? PeriodDate { get; set; }
        public DateTime? DocumentDate { get; set; }
        public Guid UniqueDocumentId { get; set; }
        public int Errors { get; set; }
        public int Flag { get; set; }
        public string Nip { get; set; }
        public int ContractorId { get; set; }
        public int ContractorDataId { get; set; }
        public int ContractorSellerOrBuyerId { get; set; }
        public int ContractorSellerOrBuyerDataId { get; set; }
        public int PostingJournalNumber { get; set; }
        public int PostingJournalPeriod { get; set; }
        public byte Automatical { get; set; }
        public string KsefNumber { get; set; }
        public DateTime? KsefDate { get; set; }
        public int KsefStatus { get; set; }
        public string KsefCorrectionNumber { get; set; }
        public DateTime? PaymentTerm { get; set; }
        public DateTime? PayDate { get; set; }
        public int DocumentRepositoryStatus { get; set; }
        public string ReferenceNumber { get; set; }
        public Guid? ExternalGuid { get; set; }
    }
}
