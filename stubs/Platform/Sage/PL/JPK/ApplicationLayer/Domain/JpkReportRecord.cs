// Stand-in for the JPK module's record of an exported report.
using System;

namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public class JpkReportRecord
    {
        public Guid JpkReportRecordGuid { get; set; }
        public ReportType ReportType { get; set; }
    }

    public class ReportExportedEventArgs : EventArgs
    {
        public JpkReportRecord Record { get; set; }
    }
}
