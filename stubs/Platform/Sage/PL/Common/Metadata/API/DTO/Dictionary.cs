// Stand-in for the metadata module's dictionary (the related data of dictionary element notices).
using System;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public class Dictionary
    {
        public string Shortcut { get; set; }
        public Guid Guid { get; set; }
    }
}
