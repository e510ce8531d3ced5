// Stand-in for the JPK module's report repository, over the in-memory report records.
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace FK.Host.Database
{
    public class JpkReportRepository : IJpkReportRepository
    {
        private readonly InMemoryDatabase db;

        public JpkReportRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public void SaveRecord(JpkReportRecord record)
        {
            db.JpkReportRecords.Add(record);
        }
    }
}
