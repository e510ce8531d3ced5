using System;
using System.Collections.Generic;
using System.IO;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.DTO;
using System.Text;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	/// <summary>
	/// Implementacja serwisu walidacji plików AMS używająca czystego C#
	/// </summary>
	public class AmsFileValidationService : IAmsFileValidationService
	{
		/// <summary>
		/// Reprezentuje informację o sekcji w pliku AMS
		/// </summary>
		private class SectionInfo
		{
			public string Name { get; set; }
			public int LineNumber { get; set; }
			public int NestingLevel { get; set; }
		}
		
		/// <summary>
		/// Waliduje plik AMS pod kątem poprawności składni
		/// </summary>
		/// <param name="amsFileStream">Strumień z zawartością pliku AMS</param>
		/// <param name="requiredSections">Opcjonalna lista wymaganych sekcji</param>
		/// <returns>Lista błędów walidacji (pusta jeśli plik jest poprawny)</returns>
		public List<AmsValidationError> ValidateAmsFile(Stream amsFileStream, string[] requiredSections = null)
		{
			if (amsFileStream == null)
				throw new ArgumentNullException(nameof(amsFileStream));

			var errors = new List<AmsValidationError>();
			var sectionStack = new Stack<SectionInfo>();
			var foundSections = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			int lineNumber = 0;

			// Ustaw strumień na początek
			amsFileStream.Position = 0;
			// Kodowanie Windows-1250
			using (var reader = new StreamReader(amsFileStream, Encoding.GetEncoding(1250), detectEncodingFromByteOrderMarks: true, bufferSize: 1024, leaveOpen: true))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lineNumber++;
					string trimmedLine = line.Trim();
					
					// Blank or whitespace-only lines are skipped but still counted, so reported
					// line numbers match the file.
					if (string.IsNullOrEmpty(trimmedLine))
						continue;

					try
					{
						if (IsSectionOpeningLine(trimmedLine))
						{
							ValidateSectionOpeningLine(line, trimmedLine, lineNumber, sectionStack, errors);
							// The opening check may reject the line without pushing, and the stack
							// top is then the enclosing section; that name is recorded as found
							// even though this line added nothing.
							if (sectionStack.Count > 0)
							{
								foundSections.Add(sectionStack.Peek().Name);
							}
						}
						else if (IsSectionClosingLine(trimmedLine))
						{
							ValidateSectionClosingLine(line, trimmedLine, lineNumber, sectionStack, errors);
						}
						else
						{
							ValidateFieldLine(line, trimmedLine, lineNumber, sectionStack, errors);
						}
					}
					catch (Exception ex)
					{
						errors.Add(new AmsValidationError
						{
							LineNumber = lineNumber,
							SectionName = GetCurrentSectionName(sectionStack),
							ErrorType = AmsValidationErrorType.GeneralError,
							Description = $"Błąd podczas analizy linii: {ex.Message}",
							LineContent = line,
							NestingLevel = sectionStack.Count
						});
					}
				}
			}

			// Runs after the loop so every section still open at end of file is reported,
			// innermost first, at the line where it was opened.
			ValidateUnclosedSections(sectionStack, lineNumber, errors);

			// Walidacja wymaganych sekcji jeśli podano
			if (requiredSections != null)
			{
				ValidateRequiredSections(requiredSections, foundSections, errors);
			}

			return errors;
		}

		/// <summary>
		/// Sprawdza czy wszystkie wymagane sekcje zostały znalezione w pliku
		/// </summary>
		private void ValidateRequiredSections(string[] requiredSections, HashSet<string> foundSections, List<AmsValidationError> errors)
		{
			// Lookup ignores case because foundSections was built with OrdinalIgnoreCase; each
			// missing name gives one error with line 0.
			foreach (var requiredSection in requiredSections)
			{
				bool sectionFound = foundSections.Contains(requiredSection);
				
				if (!sectionFound)
				{
					errors.Add(new AmsValidationError
					{
						LineNumber = 0,
						SectionName = null,
						ErrorType = AmsValidationErrorType.MissingRequiredSection,
						Description = $"Brakuje wymaganej sekcji '{requiredSection}'",
						LineContent = "",
						NestingLevel = 0
					});
				}
			}
		}

		/// <summary>
		/// Sprawdza czy linia jest otwarciem sekcji
		/// </summary>
		private bool IsSectionOpeningLine(string trimmedLine)
		{
			// A line ending in "{" that contains "=" is not an opening; it falls through to field
			// validation and is reported there as braces in a field line.
			return trimmedLine.EndsWith("{") && !trimmedLine.Contains("=");
		}

		/// <summary>
		/// Sprawdza czy linia jest zamknięciem sekcji
		/// </summary>
		private bool IsSectionClosingLine(string trimmedLine)
		{
			return trimmedLine == "}";
		}

		/// <summary>
		/// Waliduje linię otwierającą sekcję
		/// </summary>
		private void ValidateSectionOpeningLine(string originalLine, string trimmedLine, int lineNumber, Stack<SectionInfo> sectionStack, List<AmsValidationError> errors)
		{
			// Sprawdź czy linia kończy się pojedynczym nawiasem klamrowym
			if (!trimmedLine.EndsWith("{"))
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = GetCurrentSectionName(sectionStack),
					ErrorType = AmsValidationErrorType.InvalidSectionOpening,
					Description = "Linia otwierająca sekcję musi kończyć się nawiasem '{'",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			// Sprawdź czy nie ma podwójnego nawiasu na końcu
			if (trimmedLine.Contains("{{"))
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = GetCurrentSectionName(sectionStack),
					ErrorType = AmsValidationErrorType.InvalidSectionOpening,
					Description = "Linia otwierająca sekcję nie może zawierać wielokrotnych nawiasów '{{'",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			// Wyciągnij nazwę sekcji
			string sectionName = trimmedLine.Substring(0, trimmedLine.Length - 1).Trim();
			if (string.IsNullOrEmpty(sectionName))
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = GetCurrentSectionName(sectionStack),
					ErrorType = AmsValidationErrorType.InvalidSectionOpening,
					Description = "Nazwa sekcji nie może być pusta",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			// Sprawdź wcięcie
			ValidateIndentation(originalLine, sectionStack.Count, lineNumber, sectionName, errors);

			// Dodaj sekcję na stos
			sectionStack.Push(new SectionInfo
			{
				Name = sectionName,
				LineNumber = lineNumber,
				NestingLevel = sectionStack.Count
			});
		}

		/// <summary>
		/// Waliduje linię zamykającą sekcję
		/// </summary>
		private void ValidateSectionClosingLine(string originalLine, string trimmedLine, int lineNumber, Stack<SectionInfo> sectionStack, List<AmsValidationError> errors)
		{
			// The finally block pops even when the line is reported as invalid, so one bad closing
			// line does not leave every later line one level too deep.
			try
			{
				// Sprawdź czy linia zawiera tylko nawias klamrowy i białe znaki
				if (trimmedLine != "}")
				{
					errors.Add(new AmsValidationError
					{
						LineNumber = lineNumber,
						SectionName = GetCurrentSectionName(sectionStack),
						ErrorType = AmsValidationErrorType.InvalidSectionClosing,
						Description = "Linia zamykająca sekcję może zawierać tylko nawias '}' i białe znaki",
						LineContent = originalLine,
						NestingLevel = sectionStack.Count
					});
					return;
				}

				// Sprawdź czy jest otwarta sekcja do zamknięcia
				if (sectionStack.Count == 0)
				{
					errors.Add(new AmsValidationError
					{
						LineNumber = lineNumber,
						SectionName = null,
						ErrorType = AmsValidationErrorType.UnmatchedBrace,
						Description = "Znaleziono zamknięcie sekcji '}' bez odpowiadającego otwarcia",
						LineContent = originalLine,
						NestingLevel = 0
					});
					return;
				}

				// Sprawdź wcięcie (powinno odpowiadać poziomowi przed zamknięciem aktualnej sekcji)
				ValidateIndentation(originalLine, sectionStack.Count - 1, lineNumber,GetCurrentSectionName(sectionStack), errors);
			}
			finally
			{
				// Zdejmij sekcję ze stosu
				if (sectionStack.Count > 0)
				{
					sectionStack.Pop();
				}
			}
		}

		/// <summary>
		/// Waliduje linię z polem
		/// </summary>
		private void ValidateFieldLine(string originalLine, string trimmedLine, int lineNumber, Stack<SectionInfo> sectionStack, List<AmsValidationError> errors)
		{
			string currentSectionName = GetCurrentSectionName(sectionStack);

			// Sprawdź czy linia nie zawiera nawiasów klamrowych
			if (trimmedLine.Contains("{") || trimmedLine.Contains("}"))
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = currentSectionName,
					ErrorType = AmsValidationErrorType.BracesInFieldLine,
					Description = "Linia z polem nie może zawierać nawiasów klamrowych",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			// Sprawdź czy zawiera znak "=" i jest odpowiednio sformatowana
			if (!trimmedLine.Contains(" ="))
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = currentSectionName,
					ErrorType = AmsValidationErrorType.InvalidFieldFormat,
					Description = "Linia z polem musi zawierać ' =' (spacja przed znakiem równości)",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			// Sprawdź czy zawiera dokładnie jeden znak "="
			int equalsCount = 0;
			for (int i = 0; i < trimmedLine.Length; i++)
			{
				if (trimmedLine[i] == '=')
					equalsCount++;
			}

			if (equalsCount != 1)
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = currentSectionName,
					ErrorType = AmsValidationErrorType.InvalidFieldFormat,
					Description = $"Linia z polem może zawierać tylko jeden znak równości, znaleziono {equalsCount}",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			// Wyciągnij nazwę pola (przed " =")
			int equalsIndex = trimmedLine.IndexOf(" =");
			// With the line trimmed and " =" required, index 0 cannot occur, so this branch is a
			// guard only.
			if (equalsIndex <= 0)
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = currentSectionName,
					ErrorType = AmsValidationErrorType.MissingRequiredField,
					Description = "Nazwa pola nie może być pusta",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			string fieldName = trimmedLine.Substring(0, equalsIndex).Trim();
			// Skips the two characters " ="; "a = 1" leaves " 1", and "a =" leaves an empty value,
			// which is allowed.
			string afterEquals = trimmedLine.Substring(equalsIndex + 2);

			// Sprawdź czy nazwa pola nie jest pusta
			if (string.IsNullOrEmpty(fieldName))
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = currentSectionName,
					ErrorType = AmsValidationErrorType.MissingRequiredField,
					Description = "Nazwa pola nie może być pusta",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
				return;
			}

			// Sprawdź czy po " =" jest co najmniej jedna spacja
			if (afterEquals.Length > 0 && !afterEquals.StartsWith(" "))
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = currentSectionName,
					ErrorType = AmsValidationErrorType.InvalidFieldFormat,
					Description = "Po znaku równości musi być spacja przed wartością pola",
					LineContent = originalLine,
					NestingLevel = sectionStack.Count
				});
			}

			// Waliduj wcięcie
			ValidateIndentation(originalLine, sectionStack.Count, lineNumber, currentSectionName, errors);
		}

		/// <summary>
		/// Weryfikuje czy wcięcie linii jest zgodne z oczekiwanym poziomem zagnieżdżenia
		/// </summary>
		private void ValidateIndentation(string originalLine, int expectedLevel, int lineNumber, string sectionName, List<AmsValidationError> errors)
		{
			// Counts only leading tabs; spaces stop the count, so "    a = 1" counts 0 tabs.
			int actualTabs = 0;
			for (int i = 0; i < originalLine.Length; i++)
			{
				if (originalLine[i] == '\t')
					actualTabs++;
				else
					break; // Zakończ sprawdzanie na pierwszym znaku innym niż tabulator
			}

			if (actualTabs != expectedLevel)
			{
				errors.Add(new AmsValidationError
				{
					LineNumber = lineNumber,
					SectionName = sectionName,
					ErrorType = AmsValidationErrorType.InvalidIndentation,
					Description = $"Niepoprawne wcięcie: oczekiwano {expectedLevel} tabulacji, znaleziono {actualTabs}",
					LineContent = originalLine,
					NestingLevel = expectedLevel
				});
			}
		}

		/// <summary>
		/// Waliduje czy wszystkie sekcje zostały zamknięte
		/// </summary>
		private void ValidateUnclosedSections(Stack<SectionInfo> sectionStack, int lastLineNumber, List<AmsValidationError> errors)
		{
			while (sectionStack.Count > 0)
			{
				var unclosedSection = sectionStack.Pop();
				errors.Add(new AmsValidationError
				{
					LineNumber = unclosedSection.LineNumber,
					SectionName = unclosedSection.Name,
					ErrorType = AmsValidationErrorType.UnclosedSection,
					Description = $"Sekcja '{unclosedSection.Name}' nie została zamknięta (otwarta w linii {unclosedSection.LineNumber})",
					LineContent = $"{unclosedSection.Name}{{",
					NestingLevel = unclosedSection.NestingLevel
				});
			}
		}

		/// <summary>
		/// Pobiera nazwę aktualnej sekcji z stosu
		/// </summary>
		private string GetCurrentSectionName(Stack<SectionInfo> sectionStack)
		{
			return sectionStack.Count > 0 ? sectionStack.Peek().Name : null;
		}
	}
}
