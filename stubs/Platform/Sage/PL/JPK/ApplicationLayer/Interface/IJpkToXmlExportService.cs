// Stand-in for the JPK module's XML export service: tells when a report was exported.
using System;
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.JPK.ApplicationLayer.Interface
{
    public interface IJpkToXmlExportService
    {
        event EventHandler<ReportExportedEventArgs> ReportExported;
    }

    public class JpkToXmlExportService : IJpkToXmlExportService
    {
        public event EventHandler<ReportExportedEventArgs> ReportExported;

        /// <summary>
        /// Ends an export: raises ReportExported with the report's record.
        /// </summary>
        public void Export(JpkReportRecord record)
        {
            ReportExported?.Invoke(this, new ReportExportedEventArgs { Record = record });
        }
    }
}
