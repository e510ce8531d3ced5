// Stand-in for the platform's dictionary (its kind).
using System;

namespace Sage.PL.Common.Business.Interfaces.Dictionaries.DTO
{
    public class DictionaryDTO
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Shortcut { get; set; }
    }
}
