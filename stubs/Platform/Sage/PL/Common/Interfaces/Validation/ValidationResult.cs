// Stand-in for the platform's validation result: the error messages of one check.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces.Validation
{
    public class ValidationResult
    {
        public List<string> Errors { get; } = new List<string>();

        public bool HasErrors => Errors.Count > 0;
    }
}
