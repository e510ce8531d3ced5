// Stand-in for the JPK module's repository of exported reports.
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.JPK.ApplicationLayer.Interface
{
    public interface IJpkReportRepository
    {
        void SaveRecord(JpkReportRecord record);
    }
}
