using System;
using System.ComponentModel.DataAnnotations;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// An entry of the import log of a profile.
    /// </summary>
    public class ImportLogDTO
    {
        [Key]
        public int Id { get; set; }
        public int ProfileId { get; set; }
        public int Operation { get; set; }
        public string User { get; set; }
        public DateTime OperationDateTime { get; set; }
        public string Sender { get; set; }
        public string Remarks { get; set; }
    }
}
