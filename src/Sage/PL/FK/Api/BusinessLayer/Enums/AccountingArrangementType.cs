/*
 * The Balance and IncomeSatement members are aliases with the same values, 1 and 2, as the
 * Polish-named members.
 */
namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    public enum AccountingArrangementType
    {
        SaldoBilans = 1,
        PorównawczyRachunekZyskIStrat = 2,
        Balance = SaldoBilans,
        IncomeSatement = PorównawczyRachunekZyskIStrat
    }
}
