/*
 * Converts KSeF invoices, each paired with its booking arguments, into an AMS text export written
 * to a file or stream. Export runs in two phases: every invoice is first checked against its
 * booking template and then by a data provider resolved for its schema version. Only invoices that
 * pass then have their header, VAT registers, accounting records, contractors, corrections and
 * transaction data written, each invoice as one "Dokument" section after a single "INFO" section.
 * One export context is resolved per call and shared by all provider calls in that call. The
 * returned list holds one result per input invoice, in input order.
 */
using Sage.PL.FK.Api.ApplicationLayer.Helpers;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Helpers;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Common.Interfaces;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class KSeFInvoicesExportToAmsFileService : IKSeFInvoicesExportToAmsFileService
    {
        /// <summary>
        /// Turns an account and its last-level value into the "Konto" text of each accounting
        /// record.
        /// </summary>
        private readonly IAccountToStringHelper _accountToStringHelper;
        private readonly IKSeFBookingTemplateService _bookingTemplateService;
        /// <summary>
        /// Resolves the per-call export context and the version-specific data providers by key.
        /// </summary>
        private readonly IServiceFactory _serviceFactory;

        /// <summary>
        /// These three values are written only into the INFO section that opens every non-empty
        /// export.
        /// </summary>
        private const int ProgramVersion = 1130;
        private const string ProgramName = "Lorvomex Finanse i Księgowość";
        private const string TemplateVersion = "1.0";

        /// <summary>
        /// Konstruktor serwisu zainicjalizowany przez DI
        /// </summary>
        public KSeFInvoicesExportToAmsFileService(IAccountToStringHelper accountToStringHelper, IKSeFBookingTemplateService bookingTemplateService, IServiceFactory serviceFactory)
        {
            _accountToStringHelper = accountToStringHelper;
            _bookingTemplateService = bookingTemplateService;
            _serviceFactory = serviceFactory;
        }

        /// <inheritdoc/>
        public IList<InvoiceImportResult> ExportInvoicesToAmsFile(IEnumerable<(KsefInvoice KsefInvoice, AmsFileBookingArgs BookingArgs)> invoicesWithAssignedBookingArgs, string amsFilePath)
        {
            // FileMode.Create truncates an existing file, so the file is emptied even when no
            // invoice passes validation and nothing else is written; the using declaration closes
            // it after the stream export returns.
            using var outputStream = new FileStream(amsFilePath, FileMode.Create, FileAccess.Write);
            return ExportInvoicesToAmsStream(invoicesWithAssignedBookingArgs, outputStream);
        }

        /// <inheritdoc/>
        public IList<InvoiceImportResult> ExportInvoicesToAmsStream(IEnumerable<(KsefInvoice KsefInvoice, AmsFileBookingArgs BookingArgs)> invoicesWithAssignedBookingArgs,
            Stream outputStream)
        {
            // A null stream is rejected before any invoice is looked at, so nothing is validated
            // or resolved for a missing target.
            ValidateOutputStream(outputStream);
            var exportContext = _serviceFactory.Resolve<IKSeFAmsExportContext>();
            // The input is materialised once, so a lazy sequence is enumerated a single time.
            var invoices = invoicesWithAssignedBookingArgs.ToList();
            var invoiceErrorInPhaseValidate = new List<InvoiceImportResult>();

            var validatedProviders = new List<(KsefInvoice Invoice, AmsFileBookingArgs BookingArgs, IKSeFInvoiceAmsDataProvider Provider)>();

            //faza 1 walidacji Wz i walidacji w dll
            foreach (var invoice in invoices)
            {
                // GetProvider throws on a null invoice, so a null item stops the whole export here
                // rather than producing a per-invoice error.
                var provider = GetProvider(invoice.KsefInvoice);
                var templateValidationErrors = ValidateBookingTemplateParameters(invoice);
                // Only the first template error is reported per invoice; any further errors from
                // the template service are dropped.
                var validationError = templateValidationErrors.Any() ? templateValidationErrors.First() : null;
                if (validationError == null && provider == null)
                    validationError = $"Nieobsługiwany typ faktury KSeF — brak providera dla '{nameof(KsefInvoice)}'";
                if (validationError == null)
                    validationError = provider!.Validate(invoice.KsefInvoice, invoice.BookingArgs, exportContext);

                // A result is added for every invoice; a null error marks one that passed and will
                // be exported.
                invoiceErrorInPhaseValidate.Add(new InvoiceImportResult(invoice.KsefInvoice.eArchiveId, validationError));
                if (validationError == null) validatedProviders.Add((invoice.KsefInvoice, invoice.BookingArgs, provider!));
            }
            //Kończymy pracę gdy żadna faktura nie przeszła walidacji
            if (!validatedProviders.Any()) return invoiceErrorInPhaseValidate;

            // This sets the percentage on the caller's booking-argument objects, and only for
            // invoices that passed validation, before any provider reads them in phase 2.
            foreach (var (_, bookingArgs, _) in validatedProviders)
                bookingArgs.BreakdownRegisterPercent = GetBreakdownRegisterPercent(bookingArgs);

            // The writer is flushed at the end but not disposed, so the stream stays owned by the
            // caller (or by the using in the file overload).
            var writer = new AmsStreamWriter(outputStream);
            WriteInfoSection(writer);

            // faza 2: pobieranie danych przez providera
            foreach (var item in validatedProviders)
            {
                WriteInvoiceFromProvider(writer, item.BookingArgs, item.Invoice, item.Provider, exportContext);
            }
            // Without this flush, buffered text may never reach the stream before the file
            // overload closes it.
            writer.Flush();
            return invoiceErrorInPhaseValidate;
        }

        private IKSeFInvoiceAmsDataProvider? GetProvider(KsefInvoice ksefInvoice)
        {
            // This also guards ValidateBookingTemplateParameters, which runs afterwards and reads
            // the invoice without its own null check.
            if (ksefInvoice == null) throw new ArgumentNullException(nameof(ksefInvoice), "Brak faktury do eksportu 'KsefInvoices'");
            // The V2 payload is checked first, so an invoice carrying both V2 and V3 data is
            // exported through the V2 provider.
            if (ksefInvoice.invoiceV2 != null)
                return _serviceFactory.Resolve<IKSeFInvoiceAmsDataProvider>("KSEF_V2");
            else if (ksefInvoice.invoiceV3 != null)
                return _serviceFactory.Resolve<IKSeFInvoiceAmsDataProvider>("KSEF_V3");
            // A null here is turned into a per-invoice validation error by the caller instead of
            // an exception.
            return null;
        }

        private void ValidateOutputStream(Stream outputStream)
        {
            if (outputStream == null) throw new ArgumentNullException(nameof(outputStream), $"Brak strumienia wyjściowego eksportu '{nameof(AmsFileBookingArgs)}'");
        }

        private List<string> ValidateBookingTemplateParameters((KsefInvoice Invoice, AmsFileBookingArgs BookingArgs) invoicesWithAssignedBookingArgs)
        {
            // Missing booking arguments throw instead of producing a per-invoice error, which
            // aborts the whole export.
            if (invoicesWithAssignedBookingArgs.BookingArgs == null) throw new ArgumentNullException("bookingArgs", $"Brak parametrów księgowania '{nameof(AmsFileBookingArgs)}'");
            // The parse result is ignored: when InvoiceType does not match an enum name,
            // invoiceType keeps the enum's default value and is still passed to the template
            // check.
            Enum.TryParse<RodzajFaktury>(invoicesWithAssignedBookingArgs.Invoice.InvoiceType, out var invoiceType);
            var invoiceTypes = new List<RodzajFaktury> { invoiceType };
            return _bookingTemplateService.Validate(invoicesWithAssignedBookingArgs.BookingArgs.BookingTemplate, invoicesWithAssignedBookingArgs.BookingArgs.VatRegisters, invoiceTypes);
        }

        private decimal GetBreakdownRegisterPercent(AmsFileBookingArgs bookingArgs)
        {
            // Only the first register that has a breakdown parent decides the percentage; later
            // ones are not examined.
            var vatRegisterBreakdown = bookingArgs.VatRegisters.FirstOrDefault(x => x.VatRegisterBreakdownParentId != null);
            if (vatRegisterBreakdown == null) return decimal.Zero;

            // For example, a first breakdown register of type Other gives 0.75, any other type
            // gives 0.2, and when no register has a parent the result is 0.
            return vatRegisterBreakdown.VatRegisterBreakdownType == RegisterBreakdownType.Other ? 0.75M : 0.2M;
        }

        #region Assigning bookingArgs

        private static void WriteMainDocumentSection(AmsStreamWriter writer, AmsFileBookingArgs bookingArgs, KsefInvoice ksefInvoice, string opisFK)
        {
            writer.WriteField("opis FK", opisFK);
            // The template pattern is written as its short numeric value rather than its name.
            writer.WriteField("wzorzec", (short)bookingArgs.BookingTemplate.Pattern);
            
            // Any direction other than Purchase is exported as a sales document.
            var rodzajDok = ksefInvoice.invoiceBound == InvoiceBoundEnumType.Purchase ? "zakupu" : "sprzedaży";
            writer.WriteField("rodzajDok", rodzajDok);
            writer.WriteField("pochodzenie", "KSeF");
            writer.WriteField("eArchiveId", ksefInvoice.eArchiveId.ToString());
            writer.WriteField("KSeFNumber", ksefInvoice.KsefNumber);
            writer.WriteField("KSeFStatus", ksefInvoice.KSeFStatus);
            writer.WriteField("KSeFDate", ksefInvoice.KSeFDate, "yyyy-MM-dd");

            // The "znacznik" field is written only when the marker holds non-whitespace text.
            if (!string.IsNullOrWhiteSpace(bookingArgs.BookingTemplate.Marker))
                writer.WriteField("znacznik", bookingArgs.BookingTemplate.Marker);
            
        }
        #endregion Assigning bookingArgs

        #region Creating AMS file

        private void WriteInvoiceFromProvider(AmsStreamWriter writer, AmsFileBookingArgs bookingArgs, KsefInvoice ksefInvoice, IKSeFInvoiceAmsDataProvider provider, IKSeFAmsExportContext exportContext)
        {
            // All provider data is fetched before the section is opened, so an exception from a
            // provider leaves no half-written "Dokument" section for this invoice.
            var headerData = provider.GetHeaderData(ksefInvoice, bookingArgs, exportContext);
            var vatRegisterData = provider.GetVatRegisters(ksefInvoice, bookingArgs, exportContext);
            var recordsData = provider.GetAccountingRecords(ksefInvoice, bookingArgs, exportContext);
            var contractorData = provider.GetContractorData(ksefInvoice, bookingArgs);
            var correctionData = provider.GetCorrectionData(ksefInvoice);
            // Transaction data takes the settlement id from the accounting records, so the records
            // must be fetched first.
            var transactionData = provider.GetTransactionData(ksefInvoice, bookingArgs, recordsData.IdForSettlement);

            // Fields are written inside this one section in a fixed order: main fields, header,
            // registers, records, contractors, corrections, transaction.
            writer.WriteSectionBegin("Dokument");
            writer.WriteField("symbol FK", bookingArgs.BookingTemplate.DocumentType);
            WriteMainDocumentSection(writer, bookingArgs, ksefInvoice, headerData.Opis);
            WriteHeaderFromDto(writer, headerData);
            WriteVatRegistersFromDto(writer, vatRegisterData);
            WriteAccountingRecordsFromDto(writer, recordsData, bookingArgs);
            WriteContractorFromDto(writer, contractorData, bookingArgs);
            WriteCorrectionFromDto(writer, correctionData);
            WriteTransactionFromDto(writer, transactionData);
            writer.WriteSectionEnd();
        }

        private static void WriteHeaderFromDto(AmsStreamWriter writer, AmsHeaderData headerData)
        {
            writer.WriteField("RodzajFaktury", headerData.RodzajFaktury);
            writer.WriteField("DataWystawienia", headerData.DataWystawienia, "yyyy-MM-dd");
            writer.WriteField("DataDostawy", headerData.DataDostawy, "yyyy-MM-dd");
            // Date fields here use the yyyy-MM-dd format; the operation date is optional and is
            // omitted when null.
            if (headerData.DataOperacji != null)
                writer.WriteField("DataOperacji", headerData.DataOperacji, "yyyy-MM-dd");
            writer.WriteField("KodWaluty", headerData.KodWaluty);
            writer.WriteField("Numer", headerData.Numer);
            // The "OkresFaktury" subsection is written when either bound is present and contains
            // only the bounds that are set.
            if (headerData.OkresOd != null || headerData.OkresDo != null)
            {
                writer.WriteSectionBegin("OkresFaktury");
                if (headerData.OkresOd != null) writer.WriteField("DataOd", headerData.OkresOd, "yyyy-MM-dd");
                if (headerData.OkresDo != null) writer.WriteField("DataDo", headerData.OkresDo, "yyyy-MM-dd");
                writer.WriteSectionEnd();
            }
            if (headerData.FlagaMpp != null)
                writer.WriteField("mppFlags", headerData.FlagaMpp.Value.ToString().ToLower());
            if (!string.IsNullOrEmpty(headerData.AtrJpkV7))
                writer.WriteField("JPK_V7", headerData.AtrJpkV7);

            // Separate VAT and CIT rates replace the single rate: if either is set,
            // "kurs"/"tabela" are not written; for example only KursVat set writes kursVat,
            // dataVat and tabelaKursuVat and nothing for CIT.
            if (headerData.KursVat != null || headerData.KursCit != null)
            {
                if (headerData.KursVat != null)
                {
                    writer.WriteField("kursVat", headerData.KursVat);
                    writer.WriteField("dataVat", headerData.DataVat, "yyyy-MM-dd");
                    // The conditional yields a nullable decimal, so a missing table number is
                    // passed as a null decimal value.
                    writer.WriteField("tabelaKursuVat", headerData.TabelaKursuVat == null ? (decimal?)null : headerData.TabelaKursuVat);
                }
                if (headerData.KursCit != null)
                {
                    writer.WriteField("kursCit", headerData.KursCit);
                    writer.WriteField("dataCit", headerData.DataCit, "yyyy-MM-dd");
                    writer.WriteField("tabelaKursuCit", headerData.TabelaKursuCit == null ? (decimal?)null : headerData.TabelaKursuCit);
                }
            }
            else
            {
                writer.WriteField("kurs", headerData.Kurs);
                if (headerData.Tabela != null)
                    writer.WriteField("tabela", headerData.Tabela);
            }

            writer.WriteLine();
        }

        private static void WriteVatRegistersFromDto(AmsStreamWriter writer, AmsVatRegisterData vatRegisterData)
        {
            // Each register entry becomes its own "Rejestr" section; an empty list writes no
            // register section.
            foreach (var entry in vatRegisterData.Entries)
            {
                writer.WriteSectionBegin("Rejestr");
                writer.WriteField("Nazwa", entry.Nazwa);
                writer.WriteField("Netto", entry.Netto);
                writer.WriteField("Vat", entry.Vat);
                writer.WriteField("Brutto", entry.Brutto);
                writer.WriteField("NettoWaluta", entry.NettoWaluta);
                writer.WriteField("VatWaluta", entry.VatWaluta);
                writer.WriteField("BruttoWaluta", entry.BruttoWaluta);
                writer.WriteField("StawkaPodatku", entry.StawkaPodatku);
                // The register type is written under the field name "ABC".
                writer.WriteField("ABC", entry.TypRejestru);
                if (!string.IsNullOrWhiteSpace(entry.ZnacznikRejestru))
                    writer.WriteField("Znacznik", entry.ZnacznikRejestru);
                writer.WriteField("usluga", entry.Usluga);
                writer.WriteField("UE", entry.UE);
                if (entry.TypRozbiciaRejestru != null)
                {
                    // The breakdown type is written as its integer value, together with the
                    // breakdown amount, only when a breakdown type is set.
                    writer.WriteField("Dekretacja", ((int)entry.TypRozbiciaRejestru).ToString());
                    writer.WriteField("Rozbicie", entry.Rozbicie == null ? (decimal?)null : entry.Rozbicie);
                }
                if (!string.IsNullOrEmpty(entry.AtrJpkV7))
                    writer.WriteField("JPK_V7", entry.AtrJpkV7);

                // "metoda_VAT" is written only for cash-method entries; otherwise the field is
                // absent.
                if (entry.MetodaKasowa)
                    writer.WriteField("metoda_VAT", "1");

                writer.WriteSectionEnd();
            }
        }

        private void WriteAccountingRecordsFromDto(AmsStreamWriter writer, AmsAccountingRecordsData recordsData, AmsFileBookingArgs bookingArgs)
        {
            // Main records are written before parallel records, each group with its own setting
            // for whether currency fields appear.
            foreach (var record in recordsData.MainRecords)
                WriteAccountingRecord(writer, record, recordsData.WriteCurrencyFieldsInMain);

            foreach (var record in recordsData.ParallelRecords)
                WriteAccountingRecord(writer, record, recordsData.WriteCurrencyFieldsInParallel);

            // The value is 2, plus 128 only when zero amounts are both allowed by the booking
            // arguments and reported by the records: for example allowed and present gives 130,
            // otherwise 2.
            writer.WriteField("FlagiDokumentu", (bookingArgs.AllowZeroAmountsInRecords && recordsData.ZeroAmounts ? 128 : 0) + 2);

            writer.WriteLine();
        }

        private static void WriteContractorSectionFromDto(AmsStreamWriter writer, AmsContractorData data, bool isSecondContractor, AmsFileBookingArgs bookingArgs)
        {
            // The incidental setting chooses the section names for both the first and the second
            // contractor.
            if (bookingArgs.IsIncidentalContractor)
                writer.WriteSectionBegin(isSecondContractor ? "Incydentalny2" : "Incydentalny");
            else
                writer.WriteSectionBegin(isSecondContractor ? "Kontrahent2" : "Kontrahent");

            // Identification fields and address fields are each written only when the data flags
            // them as present; email and phone are written in every case.
            if (data.MaDaneIdentyfikacyjne)
            {
                writer.WriteField("NIP", data.NIP);
                writer.WriteField("PelnaNazwa", data.Nazwa);
                writer.WriteField("BrakId", data.BrakId?.ToString());
            }

            if (data.MaAdres)
            {
                writer.WriteField("KodKraju", data.KodKraju);
                writer.WriteField("AdresL1", data.AdresL1);
                writer.WriteField("AdresL2", data.AdresL2);
                // The short address is derived from the address lines rather than taken from the
                // data.
                writer.WriteField("AdresSkrot", CreateShortcutAdresses(data.AdresL1, data.AdresL2));
            }

            writer.WriteField("Email", data.Email);
            writer.WriteField("Telefon", data.Telefon);
            writer.WriteSectionEnd();
        }

        private static void WriteContractorFromDto(AmsStreamWriter writer, AmsContractorData contractorData, AmsFileBookingArgs bookingArgs)
        {
            // A null contractor writes nothing, not even an empty section.
            if (contractorData == null) return;

            WriteContractorSectionFromDto(writer, contractorData, false, bookingArgs);

            if (contractorData.Kontrahent2 != null)
            {
                WriteContractorSectionFromDto(writer, contractorData.Kontrahent2, true, bookingArgs);
                // This field sits inside the branch where the second contractor exists, so it is
                // written as 1 and follows that contractor's closed section.
                writer.WriteField("jestKontrahent2", contractorData.Kontrahent2 != null ? 1 : 0);
                writer.WriteLine();
            }
        }

        private static void WriteCorrectionFromDto(AmsStreamWriter writer, AmsCorrectionData correctionData)
        {
            // A null correction writes nothing; one "dokument korygowany" section is written per
            // corrected document.
            if (correctionData == null) return;

            foreach (var doc in correctionData.CorrectedDocuments)
            {
                writer.WriteSectionBegin("dokument korygowany");
                writer.WriteField("kod", doc.NrFaKorygowanej);
                writer.WriteField("data", doc.DataWystFaKorygowanej, "yyyy-MM-dd");
                writer.WriteField("numerKsef", doc.NrKSeFFaKorygowanej);
                writer.WriteSectionEnd();
            }
        }

        private static void WriteTransactionFromDto(AmsStreamWriter writer, AmsTransactionData transactionData)
        {
            if (transactionData == null) return;

            writer.WriteSectionBegin("Transakcja");
            writer.WriteField("termin", transactionData.TerminPlatnosci, "yyyy-MM-dd");
            // The settlement id and bank account are written only when present; due date, rate and
            // rate type are always written.
            if (transactionData.IdDlaRozliczen != null)
                writer.WriteField("idDlaRozliczen", transactionData.IdDlaRozliczen.Value);
            if (transactionData.RachunekBankowy != null)
                writer.WriteField("rachunek", transactionData.RachunekBankowy);
            writer.WriteField("stopa", transactionData.Stopa);
            writer.WriteField("ustawowe", transactionData.TypStopyOdsetek);
            writer.WriteSectionEnd();
        }
        #endregion Creating AMS file

        #region Utilities
        private static void WriteInfoSection(AmsStreamWriter writer)
        {
            writer.WriteSectionBegin("INFO");
            writer.WriteField("Nazwa programu", ProgramName);
            writer.WriteField("Wersja programu", ProgramVersion.ToString());
            writer.WriteField("Wersja szablonu", TemplateVersion);
            writer.WriteSectionEnd();
        }

        /// <summary>
        /// Any side other than Wn is written as "MA".
        /// </summary>
        private static string GetAccountSideText(Interfaces.Constants.AccountSide accountSide)
            => accountSide == Interfaces.Constants.AccountSide.Wn ? "WN" : "MA";

        private static string? CreateShortcutAdresses(string? adresL1, string? adresL2)
        {
            // The first line is used unless blank, in which case the second is used; the chosen
            // line is trimmed and hashed with CRC32, and when both lines are blank an empty string
            // is returned instead of a hash.
            var addres = string.IsNullOrWhiteSpace(adresL1) ? adresL2 : adresL1;
            if (string.IsNullOrWhiteSpace(addres)) return string.Empty;
            return HashHelpers.GetCrc32Hash(addres.Trim());
        }

        private void WriteAccountingRecord(AmsStreamWriter writer, AmsFileRecordDTO record, bool writeCurrencyFields)
        {
            writer.WriteSectionBegin("Zapis");
            writer.WriteField("strona", GetAccountSideText(record.Side));
            writer.WriteField("kwota", record.Amount);
            // The account text comes from the injected helper, which is why this method is an
            // instance method.
            writer.WriteField("Konto", _accountToStringHelper.AccountToString(record.Account, record.AccountLastLevelValue));
            writer.WriteField("Pozycja", record.Position);
            if (record.IdForSettlement != null)
                writer.WriteField("IdDlaRozliczen", record.IdForSettlement.Value);
            // The parallel-posting marker is written as its short numeric value.
            writer.WriteField("zapisRownolegly", (short)record.ParallelPostingMarker);
            // Only Obciazenie and Odliczenie marks produce a "cecha" field; other marks write nothing.
            if (record.Mark == RecordMark.Obciazenie) writer.WriteField("cecha", "Obciążenie KSeF");
            else if (record.Mark == RecordMark.Odliczenie) writer.WriteField("cecha", "Odliczenie KSeF");

            // Currency amount, rate and currency are written only when the caller's flag for this
            // record group is set; the table number is further omitted when it has no value.
            if (writeCurrencyFields)
            {
                writer.WriteField("wkwota", record.CurrencyAmount);
                writer.WriteField("kurs", record.ExchangeRate);
                if (record.TableNumber.HasValue)
                    writer.WriteField("tabela", record.TableNumber.Value);
                writer.WriteField("waluta", record.Currency);
            }

            writer.WriteSectionEnd();
        }
        #endregion Utilities
    }
}
