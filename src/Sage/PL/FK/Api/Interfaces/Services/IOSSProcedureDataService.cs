using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// The OSS (VIU-DO) grid rows of a stored data set.
    /// </summary>
    public interface IOSSProcedureDataService
    {
        IEnumerable<OSSDetailedDataDTO> GetOSSDetailedData(Guid dataGuid);
    }
}
