/*
 * Joins the given lines with the platform newline, then trims whitespace from both ends of the
 * whole result.
 */
using System;
using System.Linq;

namespace Sage.PL.FK.Api.BusinessLayer.Helpers
{
    public class StringHelper
    {
        public static string JoinLines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines).Trim();
        }
    }
}
