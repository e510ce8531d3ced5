/*
 * Reacts to finished JPK XML exports. The constructor subscribes to the exporter's ReportExported
 * event, and each event saves the exported record and then updates a declaration's JPK GUID with
 * that record's GUID. Both dependencies are Lazy, so they are resolved only when the first event
 * arrives.
 */
using System;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.JPK
{
    public class JpkReportsExportService
    {
        private readonly Lazy<IDeclarationsService> _declarationsService;
        private readonly Lazy<IJpkReportRepository> _jpkReportRepository;

        public JpkReportsExportService(IJpkToXmlExportService jpkToXmlExportService, Lazy<IDeclarationsService> declarationsService, Lazy<IJpkReportRepository> jpkReportRepository)
        {
            jpkToXmlExportService.ReportExported += JpkToXmlExportService_ReportExported;
            _declarationsService = declarationsService;
            _jpkReportRepository = jpkReportRepository;
        }

        private void JpkToXmlExportService_ReportExported(object sender, ReportExportedEventArgs e)
        {
            // The record is saved before the declaration is updated with its GUID.
            _jpkReportRepository.Value.SaveRecord(e.Record);
            _declarationsService.Value.UpdateDeclarationJPKGuid(0, e.Record.JpkReportRecordGuid);
        }
    }
}
