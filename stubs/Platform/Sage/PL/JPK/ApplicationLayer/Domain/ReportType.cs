// Stand-in for the JPK module's report types.
namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public enum ReportType
    {
        Invoices,
        FixedAssets,
        Accounts
    }
}
