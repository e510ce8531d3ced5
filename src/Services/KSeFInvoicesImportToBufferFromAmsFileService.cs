/*
 * Imports the documents of an AMS file written by the KSeF export into the buffer of the current
 * year. ImportInvoicesFromAmsFile validates the file and parses it into a tree of Sections. It
 * then loads the fixed import profile, its mappings and the contractor list, and translates every
 * Dokument section into an in-memory BufferDocument. Only then is each document stored through the
 * repositories. Translate throws on any missing mapping or contractor; Store sets contractor data,
 * numbering and the document id, which the VAT lines and records then use. Any exception is logged
 * and the method returns false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Sage.PL.Common.Application;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Loads the "Dokument" sections of an AMS file written by the KSeF export into the buffer of the
    /// current year: the document type and the VAT registers are translated through the mappings of
    /// the KSeF import profile, then each document is numbered in its period and stored with its
    /// records, VAT register lines (a line with "Dekretacja" is a breakdown of the line before it
    /// that has none) and contractor data. The contractor level "K" of an account becomes the
    /// position of the contractor with the file's NIP (its data is stored with that id), "X" the id of the
    /// one-time contractor of the year with that NIP.
    /// </summary>
    public class KSeFInvoicesImportToBufferFromAmsFileService : IKSeFInvoicesImportToBufferFromAmsFileService
    {
        /// <summary>
        /// The profile is matched by exact name. If no profile has this name, the import throws and
        /// ends with false.
        /// </summary>
        private const string ProfileName = "Import z Lorvomex KSeF V2";
        /// <summary>
        /// Value of ImportReconciliationDTO.Type that selects document-type mappings in Translate;
        /// VatRegisterMapping below selects VAT-register mappings the same way.
        /// </summary>
        private const int DocumentTypeMapping = 12;
        private const int VatRegisterMapping = 11;

        private readonly IAmsFileValidationService _amsFileValidationService;
        private readonly IDateProvider _dateProvider;
        private readonly IGenericRepository<ImportProfileDTO> _importProfileRepository;
        private readonly IGenericRepository<ImportReconciliationDTO> _importReconciliationRepository;
        private readonly IDocumentRepository _documentRepository;
        private readonly IAccountingRecordsRepository _accountingRecordsRepository;
        private readonly IVatRegisterRepository _vatRegisterRepository;
        private readonly IDocumentContractorDataRepository _documentContractorDataRepository;
        private readonly IContractorsRepository _contractorsRepository;
        private readonly IOneTimeContractorDataService _oneTimeContractorDataService;
        private readonly IOneTimeContractorRepository _oneTimeContractorRepository;
        private readonly RegistrationNumberService _registrationNumberService;
        private readonly ILogger<KSeFInvoicesImportToBufferFromAmsFileService> _logger;

        public KSeFInvoicesImportToBufferFromAmsFileService(
            IAmsFileValidationService amsFileValidationService,
            IDateProvider dateProvider,
            IGenericRepository<ImportProfileDTO> importProfileRepository,
            IGenericRepository<ImportReconciliationDTO> importReconciliationRepository,
            IDocumentRepository documentRepository,
            IAccountingRecordsRepository accountingRecordsRepository,
            IVatRegisterRepository vatRegisterRepository,
            IDocumentContractorDataRepository documentContractorDataRepository,
            IContractorsRepository contractorsRepository,
            IOneTimeContractorDataService oneTimeContractorDataService,
            IOneTimeContractorRepository oneTimeContractorRepository,
            RegistrationNumberService registrationNumberService,
            ILogger<KSeFInvoicesImportToBufferFromAmsFileService> logger)
        {
            _amsFileValidationService = amsFileValidationService;
            _dateProvider = dateProvider;
            _importProfileRepository = importProfileRepository;
            _importReconciliationRepository = importReconciliationRepository;
            _documentRepository = documentRepository;
            _accountingRecordsRepository = accountingRecordsRepository;
            _vatRegisterRepository = vatRegisterRepository;
            _documentContractorDataRepository = documentContractorDataRepository;
            _contractorsRepository = contractorsRepository;
            _oneTimeContractorDataService = oneTimeContractorDataService;
            _oneTimeContractorRepository = oneTimeContractorRepository;
            _registrationNumberService = registrationNumberService;
            _logger = logger;
        }

        public bool ImportInvoicesFromAmsFile(string amsFilePath)
        {
            try
            {
                // file is filled inside the using block, so the stream is closed before any
                // database work starts.
                Section file;
                using (var stream = new FileStream(amsFilePath, FileMode.Open, FileAccess.Read))
                {
                    // The section names are passed to the validator. Any returned error is logged
                    // with its line number and description, and the file is not parsed.
                    var errors = _amsFileValidationService.ValidateAmsFile(stream, new[] { "INFO", "Dokument" });
                    if (errors.Any())
                    {
                        _logger.LogError("Plik AMS {0} zawiera błędy: {1}", amsFilePath, string.Join("; ", errors.Select(e => $"{e.LineNumber}: {e.Description}")));
                        return false;
                    }
                    // Rewinds the stream, which validation may have read, so Parse starts at the
                    // first line.
                    stream.Position = 0;
                    file = Parse(stream);
                }

                // A missing profile throws here; the catch below turns that into false.
                var profile = _importProfileRepository.Read().FirstOrDefault(p => p.ProfileName == ProfileName)
                    ?? throw new InvalidOperationException($"Nie znaleziono profilu '{ProfileName}'.");
                var mappings = _importReconciliationRepository.Read(r => r.ProfileId == profile.Id).ToList();
                // Every document of the file is assigned to the current year.
                var yearId = _dateProvider.GetCurrentYearId();
                List<ContractorShortDTO> contractors;
                // Contractors are read once, in their own WorkingContext, and matched by NIP in
                // memory inside Translate.
                using (var context = new WorkingContext())
                    contractors = _contractorsRepository.GetContractorShortDTOs(context).ToList();

                // Every document is translated before any is stored, so a file with one unknown
                // mapping leaves the buffer unchanged.
                var documents = file.Children.Where(s => s.Name == "Dokument").Select(s => Translate(s, mappings, contractors, yearId)).ToList();
                // Documents are stored in the order of their sections. An exception here is caught
                // below after the documents before it have already been stored.
                foreach (var document in documents)
                    Store(document);
                // A valid file without Dokument sections returns false even though nothing failed.
                return documents.Any();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Błąd importu pliku AMS {0} do bufora", amsFilePath);
                return false;
            }
        }

        private BufferDocument Translate(Section section, IList<ImportReconciliationDTO> mappings, IList<ContractorShortDTO> contractors, short yearId)
        {
            // Sender keys carry the prefix "KSeF: ". For example, symbol FK "FZ" is looked up as
            // "KSeF: FZ" among the document-type mappings, and the mapping's Receiver becomes the
            // buffer shortcut. A missing symbol gives "KSeF: ", which then has to match a mapping
            // too.
            var senderDocumentType = "KSeF: " + section["symbol FK"];
            var shortcut = mappings.FirstOrDefault(m => m.Type == DocumentTypeMapping && m.Sender == senderDocumentType)?.Receiver
                ?? throw new InvalidOperationException($"Brak powiązania typu dokumentu '{senderDocumentType}' w profilu importu.");

            // Dates must be exactly yyyy-MM-dd; anything else becomes null. A missing DataOperacji
            // makes the period date fall back to the issue date.
            var issueDate = ParseDate(section["DataWystawienia"]);
            // short.Parse of wzorzec throws when the field is missing or not a number, which fails
            // the whole import. The optional numeric fields use TryParse and default to 0, and an
            // unparsable eArchiveId leaves ExternalGuid null. UniqueDocumentId is always a new
            // Guid, never taken from the file.
            var document = new BufferDocument
            {
                Header = new DocumentDTO
                {
                    YearId = yearId,
                    Source = (byte)DocumentSource.Buffer,
                    Shortcut = shortcut,
                    Pattern = (DocumentPattern)short.Parse(section["wzorzec"], CultureInfo.InvariantCulture),
                    Description = section["opis FK"],
                    DocumentDate = issueDate,
                    PeriodDate = ParseDate(section["DataOperacji"]) ?? issueDate,
                    ReferenceNumber = section["Numer"],
                    UniqueDocumentId = Guid.NewGuid(),
                    ExternalGuid = Guid.TryParse(section["eArchiveId"], out var eArchiveId) ? eArchiveId : (Guid?)null,
                    KsefNumber = section["KSeFNumber"],
                    KsefDate = ParseDate(section["KSeFDate"]),
                    KsefStatus = int.TryParse(section["KSeFStatus"], out var status) ? status : 0,
                    Flag = int.TryParse(section["FlagiDokumentu"], out var flags) ? flags : 0,
                    PaymentTerm = ParseDate(section.Child("Transakcja")?["termin"])
                }
            };

            // Holds the latest register line without Dekretacja. Later lines with Dekretacja are
            // linked to it; a breakdown line that comes before any such line gets no parent.
            VatRegisterDTO parent = null;
            foreach (var register in section.Children.Where(s => s.Name == "Rejestr"))
            {
                // Register keys nest the document-type key. For example, Nazwa "Zakup" in a
                // document of type "KSeF: FZ" is looked up as "[KSeF: FZ]KSeF: Zakup".
                var senderRegister = "[" + senderDocumentType + "]KSeF: " + register["Nazwa"];
                var receiver = mappings.FirstOrDefault(m => m.Type == VatRegisterMapping && m.Sender == senderRegister)?.Receiver
                    ?? throw new InvalidOperationException($"Brak powiązania rejestru VAT '{senderRegister}' w profilu importu.");
                // Only the part of the Receiver before the first space is parsed as the registry
                // definition id: "7 Zakupy" and "7" both give 7. A leading part that is not a
                // number throws.
                var separator = receiver.IndexOf(' ');
                var line = new VatRegisterDTO
                {
                    DocumentYearId = yearId,
                    RegistryDefinitionId = int.Parse(separator < 0 ? receiver : receiver.Substring(0, separator), CultureInfo.InvariantCulture),
                    VatRegisterBreakdownType = register["Dekretacja"] == null ? (RegisterBreakdownType?)null : (RegisterBreakdownType)int.Parse(register["Dekretacja"], CultureInfo.InvariantCulture),
                    Rate = register["StawkaPodatku"],
                    Net = ParseDecimal(register["Netto"]),
                    Vat = ParseDecimal(register["Vat"]),
                    Gross = ParseDecimal(register["Brutto"])
                };
                document.VatRegisters.Add(line);
                if (line.VatRegisterBreakdownType == null)
                    parent = line;
                else if (parent != null)
                    document.Parents[line] = parent;
            }

            // strona "MA", in any letter case, gives Ma; any other value, including a missing one,
            // gives Wn. A missing kwota gives 0, and a missing or empty wkwota leaves
            // CurrencyAmount null.
            foreach (var record in section.Children.Where(s => s.Name == "Zapis"))
            {
                document.Records.Add(new AccountingRecordDTO
                {
                    YearId = yearId,
                    Side = string.Equals(record["strona"], "MA", StringComparison.OrdinalIgnoreCase) ? AccountSide.Ma : AccountSide.Wn,
                    Amount = ParseDecimal(record["kwota"]),
                    Account = record["Konto"],
                    Position = int.TryParse(record["Pozycja"], out var position) ? position : 0,
                    CurrencyAmount = string.IsNullOrEmpty(record["wkwota"]) ? (decimal?)null : ParseDecimal(record["wkwota"]),
                    Currency = record["waluta"]
                });
            }

            // The one-time flag depends only on an Incydentalny section being present. The NIP is
            // taken from Kontrahent when that section exists, otherwise from Incydentalny.
            document.IsIncidentalContractor = section.Child("Incydentalny") != null;
            var contractor = section.Child("Kontrahent") ?? section.Child("Incydentalny");
            if (contractor != null)
            {
                document.Header.Nip = contractor["NIP"];
                if (document.IsIncidentalContractor)
                {
                    // For a one-time contractor, only its existence in the year is checked here;
                    // its contractor data is found or created later in Store.
                    if (_oneTimeContractorRepository.ReadOneTimeContractor(contractor["NIP"], yearId) == null)
                        throw new InvalidOperationException($"Brak kontrahenta incydentalnego o numerze NIP '{contractor["NIP"]}' w roku obrachunkowym.");
                }
                else
                {
                    // NIPs on the list are compared with hyphens and spaces removed, while the
                    // file's NIP is used as written. For example, a list entry "123-456-32-18"
                    // matches "1234563218". The matched contractor's Position becomes
                    // ContractorId.
                    document.Header.ContractorId = contractors.FirstOrDefault(c => c.Nip != null && c.Nip.Replace("-", "").Replace(" ", "") == contractor["NIP"])?.Position
                        ?? throw new InvalidOperationException($"Brak kontrahenta o numerze NIP '{contractor["NIP"]}' na liście kontrahentów.");
                    document.Contractor = new DocumentContractorDataDTO
                    {
                        Name = contractor["PelnaNazwa"],
                        Nip = contractor["NIP"],
                        CoutryCode = contractor["KodKraju"],
                        Street = contractor["AdresL1"],
                        Place = contractor["AdresL2"],
                        ContractorId = document.Header.ContractorId
                    };
                }
            }
            return document;
        }

        private void Store(BufferDocument document)
        {
            var header = document.Header;
            // A one-time contractor reuses existing contractor data for the document or gets new
            // data, and both ids come from that service. A listed contractor gets a new contractor
            // data row on every import.
            if (document.IsIncidentalContractor)
            {
                if (!_oneTimeContractorDataService.CheckOneTimeContractorDataExists(header, out var contractorDataId, out var contractorId))
                    contractorDataId = _oneTimeContractorDataService.CreateOneTimeContractorData(header, out contractorId);
                (header.ContractorDataId, header.ContractorId) = (contractorDataId, contractorId);
            }
            else if (document.Contractor != null)
                header.ContractorDataId = _documentContractorDataRepository.CreateContractorData(document.Contractor);

            // The numbering template type is set first because GetMaxRegistrationNumber takes it
            // as an argument.
            _registrationNumberService.SetPeriodNumberingTemplateType(header);
            header.Number = _registrationNumberService.GetMaxRegistrationNumber(header.Source, header.YearId, header.Shortcut, header.PeriodNumberingTemplateType);
            // The document is created before its lines, because VAT lines and records need its id.
            header.Id = _documentRepository.CreateDocument(header);
            // Lines are stored in file order, so a parent line already has its Id when the
            // breakdown lines that follow it are stored. Parents is keyed by the line objects read
            // in Translate.
            foreach (var register in document.VatRegisters)
            {
                register.DocumentId = header.Id;
                register.ContractorId = header.ContractorId;
                register.ContractorDataId = header.ContractorDataId;
                register.VatRegisterBreakdownParentId = document.Parents.TryGetValue(register, out var parent) ? parent.Id : (int?)null;
                register.Id = _vatRegisterRepository.CreateVatRegister(register);
            }
            foreach (var record in document.Records)
            {
                record.DocumentId = header.Id;
                record.UniqueDocumentId = header.UniqueDocumentId;
                // Contractor levels are resolved with header.ContractorId, which for a one-time
                // contractor is the id set in the block above.
                record.Account = ContractorAccount(record.Account, header.ContractorId);
                _accountingRecordsRepository.CreateAccountingRecord(record);
            }
        }

        /// <summary>
        /// The account with its contractor level "K" or "X" replaced by the contractor's id.
        /// </summary>
        private static string ContractorAccount(string account, int contractorId)
        {
            // Only the segment after the last hyphen is checked. For example, "201-2-K" with
            // contractor 45 gives "201-2-45", while "201-K-2" and an account without a hyphen stay
            // unchanged. A null account returns null.
            var separator = account?.LastIndexOf('-') ?? -1;
            var lastLevel = separator < 0 ? null : account.Substring(separator + 1);
            return lastLevel == "K" || lastLevel == "X" ? account.Substring(0, separator + 1) + contractorId : account;
        }

        private static DateTime? ParseDate(string value)
        {
            // Only the exact format is accepted; null or any other format returns null.
            return DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null;
        }

        private static decimal ParseDecimal(string value)
        {
            // A blank value gives 0. A comma becomes a decimal point, so "1234,50" parses as
            // 1234.50; any other unparsable text throws and fails the import.
            return string.IsNullOrWhiteSpace(value) ? 0m : decimal.Parse(value.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the sections and "name = value" fields of an AMS file (code page 1250).
        /// </summary>
        private static Section Parse(Stream stream)
        {
            // The stack holds the open sections, with the root at the bottom. A line ending with
            // "{" opens a child of the top section, and a line "}" closes the top section.
            var root = new Section();
            var open = new Stack<Section>();
            open.Push(root);
            // Code page 1250 is the fallback when the stream has no byte order mark. The last
            // argument leaves the stream open, so disposal stays with the caller's using block.
            using (var reader = new StreamReader(stream, Encoding.GetEncoding(1250), true, 1024, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var trimmed = line.Trim();
                    if (trimmed.Length == 0)
                        continue;
                    if (trimmed == "}")
                    {
                        open.Pop();
                    }
                    else if (trimmed.EndsWith("{"))
                    {
                        var section = new Section { Name = trimmed.Substring(0, trimmed.Length - 1).Trim() };
                        open.Peek().Children.Add(section);
                        open.Push(section);
                    }
                    else
                    {
                        // A field line is split at the first " =": "Netto = 100,00" gives the key
                        // "Netto" and the value "100,00". A line without " =" makes Substring
                        // throw and fails the import. A repeated key overwrites the earlier value.
                        var equals = trimmed.IndexOf(" =", StringComparison.Ordinal);
                        open.Peek().Fields[trimmed.Substring(0, equals).Trim()] = trimmed.Substring(equals + 2).Trim();
                    }
                }
            }
            return root;
        }

        private class Section
        {
            public string Name { get; set; }
            public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
            public List<Section> Children { get; } = new List<Section>();
            /// <summary>
            /// Missing and empty fields both read as null, so callers only need to test for null.
            /// </summary>
            public string this[string field] => Fields.TryGetValue(field, out var value) && value.Length > 0 ? value : null;
            /// <summary>
            /// Returns the first child with this name; any further children with the same name are
            /// reached only through Children.
            /// </summary>
            public Section Child(string name) => Children.FirstOrDefault(c => c.Name == name);
        }

        private class BufferDocument
        {
            public DocumentDTO Header { get; set; }
            public DocumentContractorDataDTO Contractor { get; set; }
            public bool IsIncidentalContractor { get; set; }
            /// <summary>
            /// Maps each breakdown line to the line it breaks down. Translate fills it, and Store
            /// reads it after the parent's Id has been set.
            /// </summary>
            public Dictionary<VatRegisterDTO, VatRegisterDTO> Parents { get; } = new Dictionary<VatRegisterDTO, VatRegisterDTO>();
            public List<VatRegisterDTO> VatRegisters { get; } = new List<VatRegisterDTO>();
            public List<AccountingRecordDTO> Records { get; } = new List<AccountingRecordDTO>();
        }
    }
}
