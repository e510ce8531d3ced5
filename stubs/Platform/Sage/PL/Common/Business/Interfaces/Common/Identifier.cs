// Stand-in for the platform's record identifier (number and guid).
using System;
using Sage.PL.Common.Business.Interfaces.Bus;

namespace Sage.PL.Common.Business.Interfaces.Common
{
    public class Identifier : IIdentifier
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
        public int IntId => Id;
        public Guid GuidId => Guid;
    }
}
