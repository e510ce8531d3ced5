/*
 * Listens for change notifications on "uklady" records; when one is deleted, it asks the JPK_KR_PD
 * settings service to check its settings for that year and record id.
 */
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class FKBasUpdateHandlers
    {
        private readonly IJpkKrPdSettingsAndDataStateService _jpkKrPdSettingsService;

        public FKBasUpdateHandlers(IBasUpdateSubscription basUpdateSubscription, IJpkKrPdSettingsAndDataStateService jpkKrPdSettingsService)
        {
            _jpkKrPdSettingsService = jpkKrPdSettingsService;
            // The helper lives only as a local, so building this class is what registers the
            // handler.
            var bussupdate = new BasUpdateHelper(basUpdateSubscription);

            bussupdate.Subscribe(OnBasUpdateUklady, "uklady");
        }

        public void OnBasUpdateUklady(BasUpdateInfoEx infoEx)
        {
            // Only deletes trigger the settings check: it clears references to the deleted layout.
            if (infoEx.Operation == OperationType.Delete)
            {
                _jpkKrPdSettingsService.CheckAndUpdateJPKSettings(infoEx.YearId, infoEx.RecordId);
            }
        }
    }
}
