// Stand-in for the eArchive module's event: booking templates were deleted.
namespace Lorvomex.PL.Common.eArchive.API.Events
{
    public class KSeFBookingTemplateDeletedEvent
    {
        public KSeFBookingTemplateDeletedEvent(int[] templateIds)
        {
            TemplateIds = templateIds;
        }

        public int[] TemplateIds { get; }
    }
}
