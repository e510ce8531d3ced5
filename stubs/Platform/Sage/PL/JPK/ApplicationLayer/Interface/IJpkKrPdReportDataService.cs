// Stand-in for the JPK module's interface of the JPK_KR_PD data source that the FK module implements.
using System.Collections.Generic;
using Sage.PL.Common.Application;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD;

namespace Sage.PL.JPK.ApplicationLayer.Interface
{
    public interface IJpkKrPdReportDataService
    {
        IEnumerable<TDziennik> GetDziennik(JpkExportParams exportParams, WorkingContext workingContext);
        IEnumerable<TKontrahent> GetKontrahent(JpkExportParams exportParams);
        IEnumerable<T> GetZOiS<T>(JpkExportParams exportParams, ZOiSType zOiSType, WorkingContext workingContext) where T : TZOiSBase;
        ZOiSType GetZOiSType();
        TPodmiot1 GetPodmiot(JpkExportParams exportParams);
        TRPD GetRPD(JpkExportParams exportParams);
        IList<(MessageType messageType, string message)> ValidateSettingsForJpkExport(JpkExportParams exportParams);
        bool HasDocumentsInPeriod(JpkExportParams exportParams);
    }
}
