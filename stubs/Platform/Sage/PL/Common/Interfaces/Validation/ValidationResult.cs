// Stand-in for the platform's validation result: a list of error messages.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces.Validation
{
    public class ValidationResult
    {
        public List<string> Errors { get; } = new List<string>();

        public bool HasErrors => Errors.Count > 0;
    }
}
