// Stand-in for the FK repository of document counts by register type (the telemetry service calls none of its members).
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class DocumentGroupByRegisterTypeCountRepository : IDocumentGroupByRegisterTypeCountRepository
    {
    }
}
