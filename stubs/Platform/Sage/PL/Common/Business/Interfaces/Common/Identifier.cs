// Stand-in for the platform's record identifier (number and guid).
using System;

namespace Sage.PL.Common.Business.Interfaces.Common
{
    public class Identifier
    {
        public Identifier()
        {
        }

        public Identifier(int id)
        {
            Id = id;
        }

        public Identifier(int id, Guid guid)
        {
            Id = id;
            Guid = guid;
        }

        public int Id { get; set; }
        public Guid Guid { get; set; }
    }
}
