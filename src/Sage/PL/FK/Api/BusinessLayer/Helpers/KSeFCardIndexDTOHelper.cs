using System;
using Lorvomex.PL.Common.eArchive.DTO;
using Symfonia.Business.Cloud.Interfaces.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.Helpers
{
    /// <summary>
    /// The key of a KSeF card index row under which a booking template is assigned.
    /// </summary>
    public static class KSeFCardIndexDTOHelper
    {
        public static string GetNip(KSeFCardIndexDTO dto)
        {
            return dto.ContractorNip;
        }

        public static InvoiceBoundEnumType GetKind(KSeFCardIndexDTO dto)
        {
            return dto.InvoiceBound;
        }

        public static RodzajFaktury GetType(KSeFCardIndexDTO dto)
        {
            return (RodzajFaktury)Enum.Parse(typeof(RodzajFaktury), dto.InvoiceType);
        }
    }
}
