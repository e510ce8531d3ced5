// Stand-in for the FK repository of booking templates, over the in-memory templates and the templates
// assigned to KSeF invoices.
using System.Collections.Generic;
using System.Linq;
using Lorvomex.PL.Common.eArchive.DTO;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class BookingTemplateRepository : IBookingTemplateRepository
    {
        private readonly InMemoryDatabase db;

        public BookingTemplateRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public BookingTemplateDTO ReadTemplate(short yearId, int id)
        {
            return db.BookingTemplates.FirstOrDefault(t => t.YearId == yearId && t.Id == id);
        }

        public IDictionary<(string, InvoiceBoundEnumType, RodzajFaktury), BookingTemplateDTO> ReadReconciliatedTemplates(IEnumerable<(string, InvoiceBoundEnumType, RodzajFaktury)> keys)
        {
            var result = new Dictionary<(string, InvoiceBoundEnumType, RodzajFaktury), BookingTemplateDTO>();
            foreach (var key in keys.Distinct())
            {
                var assignment = db.KsefReconciliationTemplates.FirstOrDefault(r => r.Nip == key.Item1 && r.Kind == key.Item2 && r.Type == key.Item3);
                var template = assignment == null ? null : ReadTemplate((short)db.CurrentYearId, assignment.TemplateId);
                if (template != null)
                    result[key] = template;
            }
            return result;
        }
    }
}
