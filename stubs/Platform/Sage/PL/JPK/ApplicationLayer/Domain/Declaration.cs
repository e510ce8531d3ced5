// Stand-in for the JPK module's declaration: its template and period.
using System;

namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public class Declaration
    {
        public string Template { get; set; }
        public DateTime Period { get; set; }
    }
}
