// The tables the KSeF to AMS export reads: the accounts plan, dictionaries, NBP currency rates,
// statutory interest rates and the users' settings.
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Metadata.DTO;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<AccountsPlanDTO> AccountsPlan { get; } = new List<AccountsPlanDTO>();
        public List<DictionaryDTO> Dictionaries { get; } = new List<DictionaryDTO>();
        public List<CurrencyRate> CurrencyRates { get; } = new List<CurrencyRate>();
        public List<StatutoryInterestRateDTO> StatutoryInterestRates { get; } = new List<StatutoryInterestRateDTO>();
        public List<CommonUserSetting> CommonUserSettings { get; } = new List<CommonUserSetting>();
    }
}
