// Stand-in for the platform's currency table kind; Undefined = any table.
namespace Sage.PL.Common.Business.Interfaces.CurrencyRate.Enums
{
    public enum ECurrencyTable
    {
        Undefined
    }
}
