/*
 * Describes one problem found in AMS file text, at a line with its section and nesting level;
 * AmsValidationErrorType names the kind of structural or field error.
 */
namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsValidationError
	{
		public int LineNumber { get; set; }
		public string SectionName { get; set; }
		public AmsValidationErrorType ErrorType { get; set; }
		public string Description { get; set; }
		public string LineContent { get; set; }
		public int NestingLevel { get; set; }
	}

	public enum AmsValidationErrorType
	{
		GeneralError,
		MissingRequiredSection,
		InvalidSectionOpening,
		InvalidSectionClosing,
		UnmatchedBrace,
		BracesInFieldLine,
		InvalidFieldFormat,
		MissingRequiredField,
		InvalidIndentation,
		UnclosedSection
	}
}
