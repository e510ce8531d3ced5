// Stand-in for the platform's interest settings keys (stored under "Common" / "Naliczanie Odsetek").
using System.ComponentModel;

namespace Sage.PL.Common.Business.Interfaces.Settings.Enums
{
    public enum ChargingInterestSettings
    {
        [Description("RodzajStopyOdsetek")]
        StatutoryInterestRate,
        [Description("StopaOdsetekUzytkownika")]
        UserDefaultInterestRate
    }
}
