using System;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A declaration with its period, state and the state of its e-declaration and JPK report.
    /// </summary>
    public class DeclarationDTO
    {
        public int Id { get; set; }
        public DeclarationType DeclarationType { get; set; }
        public string UniqueDeclarationName { get; set; }
        public DateTime PeriodDate { get; set; }
        public DeclarationStatus State { get; set; }
        public bool IsCorrection { get; set; }
        public bool Buffer { get; set; }
        public bool IsAdvancePayment { get; set; }
        public bool IsUPODownloaded { get; set; }
        public bool SentToCloud { get; set; }
        public Guid? EDeclarationGuid { get; set; }
        public DeclarationEStatus? EStatus { get; set; }
        public Guid? JpkGuid { get; set; }
        public DeclarationEStatus? JpkStatus { get; set; }

        public int HasEDeclaration => EDeclarationGuid.HasValue ? 1 : 0;

        public bool HasJpk => JpkGuid.HasValue;

        /// <summary>
        /// The state of the linked JPK report; null when none is linked.
        /// </summary>
        public DeclarationEStatus? GetJPKStatus()
        {
            return HasJpk ? JpkStatus : null;
        }
    }
}
