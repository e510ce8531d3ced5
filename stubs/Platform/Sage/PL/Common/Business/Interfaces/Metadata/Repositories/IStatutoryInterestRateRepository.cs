// Stand-in for the platform's table of statutory interest rates.
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Metadata.DTO;

namespace Sage.PL.Common.Business.Interfaces.Metadata.Repositories
{
    public interface IStatutoryInterestRateRepository
    {
        IEnumerable<StatutoryInterestRateDTO> GetStatutoryInterestRatetData(ChargingInterestSubject subject);
    }
}
