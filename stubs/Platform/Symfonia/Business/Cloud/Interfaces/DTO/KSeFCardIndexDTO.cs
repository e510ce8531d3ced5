// Stand-in for the cloud module's row of the KSeF invoice card index.
using System;
using Lorvomex.PL.Common.eArchive.DTO;
using Symfonia.Business.Cloud.Interfaces.Enums;

namespace Symfonia.Business.Cloud.Interfaces.DTO
{
  public class KSeFCardIndexDTO
  {
    public Guid Guid { get; set; }

    /// <summary>
    /// The number of the document the invoice was booked as in FK; empty while not booked.
    /// </summary>
    public string RegistrationNumber { get; set; }

    /// <summary>
    /// The KSeFModules bits of the modules that downloaded the invoice, as kept in the cloud.
    /// </summary>
    public int DownloadedByModulesBits { get; set; }

    public KSeFCardIndexDTOLocalFlags LocalFlags { get; set; }

    /// <summary>
    /// The contractor's identifier: the seller's of a purchase, the buyer's of a sale, a foreign one
    /// without its country code.
    /// </summary>
    public string ContractorNip { get; set; }

    public InvoiceBoundEnumType InvoiceBound { get; set; }

    /// <summary>
    /// The KSeF kind of the invoice (VAT, KOR, ZAL, ...).
    /// </summary>
    public string InvoiceType { get; set; }

    public KSeFCardIndexDTO Clone()
    {
      return (KSeFCardIndexDTO)MemberwiseClone();
    }
  }
}
