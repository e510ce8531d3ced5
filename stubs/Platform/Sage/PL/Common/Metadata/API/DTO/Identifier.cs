// Stand-in for the metadata module's element identifier.
using System;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public class Identifier
    {
        public Identifier(int id) : this(id, Guid.Empty)
        {
        }

        public Identifier(int id, Guid guid)
        {
            Id = id;
            Guid = guid;
        }

        public int Id { get; }
        public Guid Guid { get; }
    }
}
