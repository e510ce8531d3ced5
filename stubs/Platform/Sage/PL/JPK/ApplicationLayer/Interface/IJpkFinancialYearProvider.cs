// Stand-in for the JPK module's interface through which it asks for the current financial year.
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.JPK.ApplicationLayer.Interface
{
    public interface IJpkFinancialYearProvider
    {
        JpkFinancialYear GetCurrentFinancialYear();
    }
}
