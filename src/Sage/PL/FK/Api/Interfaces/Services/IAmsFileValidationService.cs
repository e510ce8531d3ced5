/*
 * Validates an AMS file stream, optionally against required section names, and returns the errors
 * found.
 */
using System.Collections.Generic;
using System.IO;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	public interface IAmsFileValidationService
	{
		List<AmsValidationError> ValidateAmsFile(Stream amsFileStream, string[] requiredSections = null);
	}
}
