// Stand-in for the OSS (VIU-DO) data of the VAT registers: the stored grid rows of a data set.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Services;

namespace FK.Host.Database
{
    public class OSSProcedureDataService : IOSSProcedureDataService
    {
        private readonly InMemoryDatabase db;

        public OSSProcedureDataService(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<OSSDetailedDataDTO> GetOSSDetailedData(Guid dataGuid)
        {
            return db.OSSData.Where(r => r.DataGuid == dataGuid).Select(r => r.Row).ToList();
        }
    }
}
