/*
 * Builds the sections of a JPK_KR_PD report: journal entries, contractors, account balances and
 * turnover, the reporting entity, and the RPD tax figures. Each section comes from the JPK_KR_PD
 * repository, the company, period and marker services, or the cached JPK data source, and is
 * mapped onto the schema types. Every text value has invalid XML characters removed. Amounts are
 * rounded to two decimals by one shared helper. The journal and balance sections are lazy
 * iterators, so their queries and their exceptions happen only when the caller enumerates them.
 * Export settings are re-read from metadata on each call that needs them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Company.Interfaces.DTO;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Helpers;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Helper;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD;
using Sage.PL.Company.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Each public method returns one section, and the methods do not depend on one another's
    /// results. The caller passes JpkKrPdExportParams where the code casts with "as", because the
    /// RPD, balance, validation and period checks read that type's members.
    /// </summary>
    public class JpkKrPdReportDataService : IJpkKrPdReportDataService
    {
        /// <summary>
        /// Placeholder that missing descriptions and contents are replaced with.
        /// PrepareNipForReport treats a NIP equal to it as absent.
        /// </summary>
        private const string _BRAK = "BRAK";
        /// <summary>
        /// Length limit applied to the foreign document number and to the full account name path.
        /// </summary>
        private const int _TZnakowyJPK_LEN = 256;
        /// <summary>
        /// The four Min/Max pairs are inclusive ranges of first-level analytical positions under
        /// synthetic account 405. In a medical unit, ModifyJpk1MarkerForMedicalUnitIfNeeded gives
        /// every account in any of these ranges the marker RPBVI_E.
        /// </summary>
        private const int SeUmowyOPracePositionMin = 10101;
        private const int SeUmowyOPracePositionMax = 10116;
        private const int SeUmowyZleceniePositionMin = 20101;
        private const int SeUmowyZleceniePositionMax = 20116;
        private const int SeUmowyODzieloPositionMin = 30101;
        private const int SeUmowyODzieloPositionMax = 30116;
        private const int SeUmowyInnePositionMin = 40101;
        private const int SeUmowyInnePositionMax = 40116;

        private readonly IPeriodRepository _periodRepository;
        private readonly IFkEvidenceNumbers _fkEvidenceNumbers;
        private readonly ICompanyDataService _companyDataService;
        private readonly IMetadataDTOGenericService _metadataDTOService;
        private readonly IDateProvider _dateProvider;
        private readonly IAccountsMarkersRPDService _accountsMarkersRPDService;
        private readonly IJpkKrPdReportDataRepository _jpkKrPdReportDataRepository;
        private readonly IServiceFactory _serviceFactory;
        private readonly IJpkKrPdSettingsAndDataStateService _jpkKrPdSettingsService;

        public JpkKrPdReportDataService(
            ICompanyDataService companyDataService, 
            IMetadataDTOGenericService metadataDTOService, 
            IDateProvider dateProvider, 
            IAccountsMarkersRPDService accountsMarkersRPDService,
            IPeriodRepository periodRepository, 
            IFkEvidenceNumbers fkEvidenceNumbers, 
            IJpkKrPdReportDataRepository jpkKrPdReportDataRepository,
            IServiceFactory serviceFactory,
            IJpkKrPdSettingsAndDataStateService jpkKrPdSettingsService
        )
        {
            _companyDataService = companyDataService;
            _metadataDTOService = metadataDTOService;
            _dateProvider = dateProvider;
            _accountsMarkersRPDService = accountsMarkersRPDService;
            _periodRepository = periodRepository;
            _fkEvidenceNumbers = fkEvidenceNumbers;
            _jpkKrPdReportDataRepository = jpkKrPdReportDataRepository;
            _serviceFactory = serviceFactory;
            _jpkKrPdSettingsService = jpkKrPdSettingsService;
        }

        /// <summary>
        /// Rows from the repository are grouped into journal entries by the pair (Id, Pozycja).
        /// Each row adds one posting line, and an entry is yielded when the pair changes. A group
        /// is only detected while it runs, so rows of one entry must arrive one after another. If
        /// they are split, the same entry comes out twice.
        /// </summary>
        public IEnumerable<TDziennik> GetDziennik(JpkExportParams exportParams, Sage.PL.Common.Application.WorkingContext workingContext)
        {
            // The cached data source answers the contractor-account lookups made for every row. It
            // is resolved once per enumeration.
            var jpkKrPdDataSource = workingContext.Resolve(() => _serviceFactory.Resolve<IJpkKrPdDataSourceWithCache>());

            // This sits inside the iterator, so a missing financial year throws on the first
            // MoveNext, not when GetDziennik is called.
            var rokFinansowy = GetFinancialYear(exportParams);

            var dokId = 0;
            var pozycja = (short)0;
            TDziennik dziennik = null;
            // Holds the first row's description for the current entry. GetKontoZapis falls back to
            // it for later rows that have no description of their own.
            var opis1zapisu = string.Empty;

            var dataRows = _jpkKrPdReportDataRepository.GetDziennik(exportParams);
            var multipleContractorAccount = false;
            foreach (var row in dataRows)
            {
                // The row belongs to a new entry, so the finished one is closed first. Its
                // operation amount is computed only now, after all its postings have been added.
                if (dziennik != null && (row.Id != dokId || row.Pozycja != pozycja))
                {
                    dziennik.KwotaOperacji = ObliczKwoteOperacji(dziennik);
                    yield return dziennik;
                    dziennik = null;
                }

                if (dziennik == null)
                {
                    dokId = row.Id;
                    dziennik = GetDziennik(row, rokFinansowy);
                    opis1zapisu = row.Opis.RemoveInvalidXmlChars();
                    pozycja = row.Pozycja;
                    // Resetting the flag per entry lets each new entry pick a contractor code
                    // again.
                    multipleContractorAccount = false;
                }

                if (!multipleContractorAccount)
                {
                    // For a row whose contractor ends with "-EX", this holds the contractor
                    // without the suffix. For example "123-EX" becomes "123". It is compared below
                    // with the code the account yields.
                    var contractorWithEX = string.Empty;
                    if (row.Kontrahent != null && row.Kontrahent.EndsWith("-EX"))
                    {
                        contractorWithEX = row.Kontrahent.Substring(0, row.Kontrahent.Length - 3);
                    }

                    // Snapshot of the code before this row's account is checked.
                    // FetchKodKontrahenta may overwrite it, and the comparison below needs the old
                    // value.
                    var contractor = dziennik.KodKontrahenta;
                    FetchKodKontrahenta(dziennik, row, jpkKrPdDataSource);
                    // Once a second, different contractor code appears among the postings of one
                    // entry, the entry gets no contractor code at all; the code that an earlier posting
                    // got with "-EX" appended is the same code. The flag stops later
                    // postings from setting one again.
                    if (contractor != null && contractor != dziennik.KodKontrahenta && contractor != dziennik.KodKontrahenta + "-EX")
                    {
                        multipleContractorAccount = true;
                        dziennik.KodKontrahenta = null;
                    }
                    else if (contractorWithEX == dziennik.KodKontrahenta)
                    {
                        dziennik.KodKontrahenta += "-EX";
                    }
                }

                // Each row becomes one posting line in the entry, whatever happened to the
                // contractor code.
                var kontoZapis = GetKontoZapis(row, opis1zapisu);
                dziennik.KontoZapis.Add(kontoZapis);
            }

            // Flushes the last open entry. An empty row set yields no entries at all.
            if (dziennik != null)
            {
                dziennik.KwotaOperacji = ObliczKwoteOperacji(dziennik);
                yield return dziennik;
            }
        }

        /// <summary>
        /// Sets the entry's contractor code only when the row has a synthetic account and the cache
        /// recognises the full account number as a contractor account. Otherwise the code is left
        /// as it was.
        /// </summary>
        private static void FetchKodKontrahenta(TDziennik dziennik, JpkKrPd_DziennikDTO row, IJpkKrPdDataSourceWithCache jpkKrPdDataSource)
        {
            if (!row.Synt.HasValue)
            {
                return;
            }

            if (jpkKrPdDataSource.GetContractorAccountPlanByAccountNumber((row.Synt.Value, row.Poz1, row.Poz2, row.Poz3, row.Poz4, row.Poz5)) != null)
            {
                // The code is the deepest non-zero position. For account 201-15-0-0-0-0 the
                // candidates are 0, 0, 0, 0, 15, so the code is "15". When every position is zero,
                // FirstOrDefault gives 0 and the code becomes null.
                var kodKontrahenta = new[] { row.Poz5, row.Poz4, row.Poz3, row.Poz2, row.Poz1 }.FirstOrDefault(a => a > 0);
                dziennik.KodKontrahenta = kodKontrahenta > 0 ? kodKontrahenta.ToString().RemoveInvalidXmlChars() : null;
            }
        }

        /// <summary>
        /// Creates the journal entry header from the first row of a group. The posting list starts
        /// empty and the caller fills it.
        /// </summary>
        private TDziennik GetDziennik(JpkKrPd_DziennikDTO row, FinancialYear rokFinansowy)
        {
            // A posting period is required, because both the entry number and the booking-date
            // limit are derived from it.
            if (!row.DataOkr.HasValue)
            {
                throw new ArgumentNullException($"Pusty okres sprawozdawczy w dokumencie {row.Nazwa}");
            }

            var lastDayOfMonth = GetLastDayOfMonthDate(row.DataOkr.Value);

            // NumerZapisu gets Pozycja + 1 as its line number, so positions are 1-based in the
            // report. DataOperacji falls back from DataKPKW to DataOper to DataDok.
            // DataKsiegowania is clamped to midnight on the last day of the period's month. An
            // entry entered after its period ends is therefore reported as booked on that month's
            // last day.
            var dziennik = new TDziennik
            {
                NumerZapisu = FormatujNumerZapisuDziennika(rokFinansowy.AccountingJournalNumbering, row.NumerDK, row.OkresDK, row.DataOkr.Value, row.Pozycja + 1, row.Zrodlo, row.Numer, row.Skrot).RemoveInvalidXmlChars(),
                OpisDziennika = row.DNazwa.RemoveInvalidXmlChars() ?? string.Empty,
                NumerDokumentu = DocumentNumberHelper.GetForeignNumberOnly(row.Nazwa.RemoveInvalidXmlChars() ?? string.Empty, _TZnakowyJPK_LEN),
                RodzajDokumentu = row.DNazwa.RemoveInvalidXmlChars() ?? string.Empty,
                DataOperacji = row.DataKPKW ?? row.DataOper ?? row.DataDok,
                DataDokumentu = row.DataDok,
                DataKsiegowania = row.DataWpr < lastDayOfMonth ? row.DataWpr : lastDayOfMonth,
                DaneOsoby = (row.Sygnatura ?? string.Empty).RemoveInvalidXmlChars(),
                OpisOperacji = GetBRAKWhenNullOrEmpty(row.Tresc).RemoveInvalidXmlChars(),
                NumerKSeF = row.NumerKsef.RemoveInvalidXmlChars(),
                KontoZapis = new List<TKontoZapis>()
            };
            return dziennik;
        }

        /// <summary>
        /// Builds one posting line. The account number is the synthetic account padded to three
        /// digits plus every non-zero position, joined with "-". For example, Synt 20 with Poz1 5
        /// and the rest 0 gives "020-5". Zero positions are dropped even between non-zero ones, and
        /// a row without Synt gets an empty account number.
        /// </summary>
        private static TKontoZapis GetKontoZapis(JpkKrPd_DziennikDTO row, string opis1zapisu)
        {
            var kontoParts = new List<string>();
            if (row.Synt.HasValue)
            {
                kontoParts.Add(row.Synt.Value.ToString("D3"));
                kontoParts.AddRange(new[] { row.Poz1, row.Poz2, row.Poz3, row.Poz4, row.Poz5 }.Where(p => p != 0).Select(p => p.ToString()));
            }

            // A row without its own description uses the entry's first description, or "BRAK" when
            // that one is empty as well.
            var opis = !string.IsNullOrEmpty(row.Opis) ? row.Opis : GetBRAKWhenNullOrEmpty(opis1zapisu);
            opis = opis.RemoveInvalidXmlChars();

            var kontoZapis = new TKontoZapis
            {
                NumerZapisu = $"{row.Pozycja + 1}.{row.Rozbicie + 1}".RemoveInvalidXmlChars(),
                OpisLiniiZapisu = opis.RemoveInvalidXmlChars(),
                NumerKonta = string.Join("-", kontoParts).RemoveInvalidXmlChars()
            };

            // Strona 0 means the debit (Wn) side, and any other value means credit (Ma). Only the
            // matching side's amount is set.
            if (row.Strona == 0)
            {
                kontoZapis.Kwota_Wn = ZaokraglenieKwoty((decimal)row.Kwota);
            }
            else
            {
                kontoZapis.Kwota_Ma = ZaokraglenieKwoty((decimal)row.Kwota);
            }

            // Currency amount and code are filled only when the row has a currency, on the same
            // side as the base amount.
            if (!string.IsNullOrEmpty(row.Waluta))
            {
                if (row.Strona == 0)
                {
                    kontoZapis.KwotaWaluta_Wn = ZaokraglenieKwoty((decimal)row.Wkwota);
                    kontoZapis.KodWaluty_Wn = row.Waluta;
                }
                else
                {
                    kontoZapis.KwotaWaluta_Ma = ZaokraglenieKwoty((decimal)row.Wkwota);
                    kontoZapis.KodWaluty_Ma = row.Waluta;
                }
            }

            return kontoZapis;
        }

        /// <summary>
        /// The operation amount is the rounded total of the debit amounts across the entry's
        /// postings. Credit-side postings add nothing to it.
        /// </summary>
        private decimal ObliczKwoteOperacji(TDziennik dziennik)
        {
            return ZaokraglenieKwoty(dziennik.KontoZapis.Sum(kz => (decimal?)kz.Kwota_Wn) ?? 0);
        }

        /// <summary>
        /// Yields one contractor per repository row. The country code is read from the NIP prefix
        /// first, because PrepareNipForReport needs it to cut that prefix off the reported NIP.
        /// </summary>
        public IEnumerable<TKontrahent> GetKontrahent(JpkExportParams exportParams)
        {
            var podatnicy = _jpkKrPdReportDataRepository.GetKontrahent(exportParams);
            foreach (var data in podatnicy)
            {
                string preparedKodKontrahenta = PrepareKodKontrahentaForReport(data.Nip, data.Pozycja);
                string preparedKodKraju = PrepareKodKrajuForReport(data.Nip);
                string preparedNip = PrepareNipForReport(data.Nip, preparedKodKraju);
                var item = new TKontrahent
                {
                    KodKontrahenta = preparedKodKontrahenta,
                    Nip = preparedNip.RemoveInvalidXmlChars(),
                    KodKraju = preparedKodKraju.RemoveInvalidXmlChars()
                };
                yield return item;
            }
        }

        /// <summary>
        /// Yields one balance-and-turnover row per account. Before querying, it writes the
        /// marker-override setting into the export parameters, so the repository returns rows that
        /// reflect it. T must match zOiSType: TZOiS8 is created for Mssf and TZOiSBase for every
        /// other type. With "as", any T that the created object is not an instance of yields null
        /// items.
        /// </summary>
        public IEnumerable<T> GetZOiS<T>(JpkExportParams exportParams, ZOiSType zOiSType, Sage.PL.Common.Application.WorkingContext workingContext) where T : TZOiSBase
        {
            var jpkCache = workingContext.Resolve(() => _serviceFactory.Resolve<IJpkKrPdDataSourceWithCache>());
            var jpkKrPdSettings = GetJpkKrPdSettings();
            var isModifyJpkKrMarkersEnabled = jpkKrPdSettings?.OverrideKRMarkers.Value ?? false;
            
            var parameters = exportParams as JpkKrPdExportParams;
            parameters.IsJpkKrMarkersOverridingEnabled = isModifyJpkKrMarkersEnabled;

            var accountsBalance = _jpkKrPdReportDataRepository.GetZOiS(parameters);

            var obrotyWN = 0M;
            var obrotyMA = 0M;
            var obrotyNarastajaco_WN = 0M;
            var obrotyNarastajaco_MA = 0M;
            var periodWynikajacyZDatyClauses = 0;

            var saldoWTys = 0M;
            var saldoMA = 0M;
            var saldoWN = 0M;

            DateTime dataOR = DateTime.MinValue;

            var rokFinansowy = GetFinancialYear(exportParams);
            // Period dates of the financial year. The opening-balance period is looked up among
            // them by its 1-based number.
            var periods = _periodRepository.ReadFinancialPeriods(rokFinansowy.Id);
            foreach (var row in accountsBalance)
            {
                // Account identifier built from the synthetic account padded to three digits and
                // the non-zero positions. For example, 201, 3, 0, 7, 0, 0 gives "201-3-7".
                var identyfikatorKonta = string.Join("-", new[]
                {
                    row.synt.ToString("D3"), row.poz1.ToString(), row.poz2.ToString(), row.poz3.ToString(), row.poz4.ToString(), row.poz5.ToString()
                }.Where(part => !string.IsNullOrEmpty(part) && part != "0"));
                // The parent identifier drops the last segment, so "201-3-7" gives "201-3". A bare
                // synthetic account such as "201" is reported as its own parent.
                var pierwszyPoziomKonta = string.Empty;
                if (identyfikatorKonta.Contains("-"))
                {
                    pierwszyPoziomKonta = identyfikatorKonta.Substring(0, identyfikatorKonta.LastIndexOf('-'));
                }
                else
                {
                    pierwszyPoziomKonta = identyfikatorKonta;
                }

                var nazwaKonta = PrepareFullAccontNameForReport((row.synt, row.poz1, row.poz2, row.poz3, row.poz4, row.poz5), jpkCache);

                // Opening-balance date is the end of the month of the opening-balance period. When
                // OpeningBalancePeriod is 0, it stays DateTime.MinValue. ElementAtOrDefault gives
                // the default date when the number is past the end of the list.
                if (rokFinansowy.OpeningBalancePeriod != 0)
                {
                    dataOR = periods.ElementAtOrDefault(rokFinansowy.OpeningBalancePeriod - 1);
                    dataOR = GetLastDayOfMonthDate(dataOR);
                }
                
                obrotyWN = (decimal)row.wnOkres;
                obrotyMA = (decimal)row.maOkres;

                // Bit 1 is set when the opening-balance date falls inside the export range. Only
                // then is opening-balance turnover added to the period turnover. Bit 2 is set when
                // the date is on or before the range end. For example, with the date before
                // DataOd, the flags are 2: cumulative turnover includes the opening-balance
                // amounts and period turnover does not.
                periodWynikajacyZDatyClauses = (exportParams.DataOd <= dataOR && dataOR <= exportParams.DataDo) ? 1 : 0;
                if (dataOR <= exportParams.DataDo)
                {
                    periodWynikajacyZDatyClauses |= 2;
                }
                if ((periodWynikajacyZDatyClauses & 1) == 1)
                {
                    obrotyWN += (decimal)row.wnOR;
                    obrotyMA += (decimal)row.maOR;
                }
                // When bit 2 is clear, the cumulative values are this row's own, without
                // opening-balance turnover.
                if ((periodWynikajacyZDatyClauses & 2) == 2)
                {
                    obrotyNarastajaco_WN = (decimal)(row.wnNarastajaco + row.wnOR);
                    obrotyNarastajaco_MA = (decimal)(row.maNarastajaco + row.maOR);
                }
                else
                {
                    obrotyNarastajaco_WN = (decimal)row.wnNarastajaco;
                    obrotyNarastajaco_MA = (decimal)row.maNarastajaco;
                }

                // The balance is cumulative credit plus credit opening balance, minus cumulative
                // debit plus debit opening balance. A non-negative result is a credit balance, and
                // a negative one is a debit balance with the sign flipped. For example, debit 100
                // + 50 against credit 30 + 0 gives -120, so Saldo_WN is 120 and Saldo_MA is 0. A
                // zero result leaves both sides at 0.
                saldoWTys = obrotyNarastajaco_MA + (decimal)row.maBO - (obrotyNarastajaco_WN + (decimal)row.wnBO);

                if (saldoWTys >= 0)
                {
                    saldoMA = saldoWTys;
                    saldoWN = 0;
                }
                else
                {
                    saldoMA = 0;
                    saldoWN = -saldoWTys;
                }

                // The medical-unit rule changes the row's primary marker in place, so it must run
                // before the marker is copied into the output below.
                if (jpkKrPdSettings?.MedicalUnit.Value ?? false)
                {
                    ModifyJpk1MarkerForMedicalUnitIfNeeded(row);
                }

                if (zOiSType == ZOiSType.Mssf)
                {
                    // When no primary marker is set but a PD marker is, the primary marker is
                    // reported as "INNE". In this variant a row with neither marker keeps a null
                    // primary marker.
                    yield return new TZOiS8
                    {
                        IdentyfikatorKonta = identyfikatorKonta.RemoveInvalidXmlChars(),
                        NazwaKonta = nazwaKonta.RemoveInvalidXmlChars(),
                        IdentyfikatorKontaNadrzednego = pierwszyPoziomKonta.RemoveInvalidXmlChars(),
                        BO_WN = ZaokraglenieKwoty((decimal)row.wnBO),
                        BO_MA = ZaokraglenieKwoty((decimal)row.maBO),
                        Obroty_WN = ZaokraglenieKwoty((decimal)obrotyWN),
                        Obroty_MA = ZaokraglenieKwoty((decimal)obrotyMA),
                        ObrotyNarastajaco_WN = ZaokraglenieKwoty((decimal)obrotyNarastajaco_WN),
                        ObrotyNarastajaco_MA = ZaokraglenieKwoty((decimal)obrotyNarastajaco_MA),
                        Saldo_WN = ZaokraglenieKwoty((decimal)saldoWN),
                        Saldo_MA = ZaokraglenieKwoty((decimal)saldoMA),
                        ZnacznikKonta = (row.znacznikJpk1 == null && row.znacznikJpkPD != null ? "INNE" : row.znacznikJpk1).RemoveInvalidXmlChars(),
                        ZnacznikKontaDodatkowy = row.znacznikJpk2.RemoveInvalidXmlChars(),
                        ZnacznikKontaDodatkowyPD = row.znacznikJpkPD.RemoveInvalidXmlChars()
                    } as T;
                }
                else
                {
                    // Same mapping as above, except that a missing primary marker without a PD
                    // marker becomes an empty string instead of null.
                    var item = new TZOiSBase
                    {
                        IdentyfikatorKonta = identyfikatorKonta.RemoveInvalidXmlChars(),
                        NazwaKonta = nazwaKonta.RemoveInvalidXmlChars(),
                        IdentyfikatorKontaNadrzednego = pierwszyPoziomKonta.RemoveInvalidXmlChars(),
                        BO_WN = ZaokraglenieKwoty((decimal)row.wnBO),
                        BO_MA = ZaokraglenieKwoty((decimal)row.maBO),
                        Obroty_WN = ZaokraglenieKwoty((decimal)obrotyWN),
                        Obroty_MA = ZaokraglenieKwoty((decimal)obrotyMA),
                        ObrotyNarastajaco_WN = ZaokraglenieKwoty((decimal)obrotyNarastajaco_WN),
                        ObrotyNarastajaco_MA = ZaokraglenieKwoty((decimal)obrotyNarastajaco_MA),
                        Saldo_WN = ZaokraglenieKwoty((decimal)saldoWN),
                        Saldo_MA = ZaokraglenieKwoty((decimal)saldoMA),
                        ZnacznikKonta = (row.znacznikJpk1 == null && row.znacznikJpkPD != null ? "INNE" : (row.znacznikJpk1 ?? string.Empty)).RemoveInvalidXmlChars(),
                        ZnacznikKontaDodatkowy = row.znacznikJpk2.RemoveInvalidXmlChars(),
                        ZnacznikKontaDodatkowyPD = row.znacznikJpkPD.RemoveInvalidXmlChars()
                    };
                    yield return item as T;
                }
            }
        }

        /// <summary>
        /// Overrides the primary marker only for accounts that already have one. Account 403 with
        /// position 103 gets RPBIV_AKC. Account 405 with a first position inside any of the four
        /// ranges gets RPBVI_E, for example 405-20105. Every other account keeps its marker.
        /// </summary>
        private static void ModifyJpk1MarkerForMedicalUnitIfNeeded(JpkKrPd_ZOiSDTO row)
        {
            if (string.IsNullOrEmpty(row.znacznikJpk1))
            {
                return;
            }

            if (row.synt == 403 && row.poz1 == 103)
            {
                row.znacznikJpk1 = "RPBIV_AKC";
                return;
            }

            if (row.synt == 405 
                && ((row.poz1 >= SeUmowyOPracePositionMin && row.poz1 <= SeUmowyOPracePositionMax)
                || (row.poz1 >= SeUmowyZleceniePositionMin && row.poz1 <= SeUmowyZleceniePositionMax)
                || (row.poz1 >= SeUmowyODzieloPositionMin && row.poz1 <= SeUmowyODzieloPositionMax) 
                || (row.poz1 >= SeUmowyInnePositionMin && row.poz1 <= SeUmowyInnePositionMax)))
            {
                row.znacznikJpk1 = "RPBVI_E";
            }
        }

        /// <summary>
        /// Builds the reporting-entity section from company data valid at the export end date, plus
        /// two flags from the settings. Without company data, only the flags can be set.
        /// </summary>
        public TPodmiot1 GetPodmiot(JpkExportParams exportParams)
        {
            var podmiot = new TPodmiot1();

            var company = _companyDataService.GetCompanyData(exportParams.DataDo);
            if (company != null)
            {
                // Hyphens are removed from the NIP, so "123-456-78-90" is reported as
                // "1234567890".
                podmiot.IdentyfikatorPodmiotu = new TIdentyfikatorOsobyNiefizycznej
                {
                    NIP = company.Nip?.Replace("-", "").RemoveInvalidXmlChars(),
                    PelnaNazwa = company.Name.RemoveInvalidXmlChars(),
                    REGON = company.Regon.RemoveInvalidXmlChars()
                };

                var address = company.Address;
                if (address != null)
                {
                    // An empty country code is treated as Polish, and KodKraju then defaults to
                    // "PL". Other countries get the foreign address form, which has no province,
                    // district or commune.
                    if (address.CountryCode == "PL" || string.IsNullOrEmpty(address.CountryCode))
                    {
                        podmiot.Adres = new TPodmiot1Adres
                        {
                            AdresPolski1 = new TAdresPolski1
                            {
                                KodKraju = (!string.IsNullOrEmpty(address.CountryCode) ? address.CountryCode : "PL").RemoveInvalidXmlChars(),
                                Wojewodztwo = address.Province.RemoveInvalidXmlChars(),
                                Powiat = address.District.RemoveInvalidXmlChars(),
                                Gmina = address.Commune.RemoveInvalidXmlChars(),
                                Ulica = address.Street.RemoveInvalidXmlChars(),
                                NrDomu = address.HouseNo.RemoveInvalidXmlChars(),
                                NrLokalu = address.ApartmentNo.RemoveInvalidXmlChars(),
                                Miejscowosc = address.City.RemoveInvalidXmlChars(),
                                KodPocztowy = address.PostCode.RemoveInvalidXmlChars()
                            }
                        };
                    }
                    else
                    {
                        podmiot.Adres = new TPodmiot1Adres
                        {
                            AdresZagraniczny = new TAdresZagraniczny
                            {
                                KodKraju = address.CountryCode.RemoveInvalidXmlChars(),
                                Ulica = address.Street.RemoveInvalidXmlChars(),
                                NrDomu = address.HouseNo.RemoveInvalidXmlChars(),
                                NrLokalu = address.ApartmentNo.RemoveInvalidXmlChars(),
                                Miejscowosc = address.City.RemoveInvalidXmlChars(),
                                KodPocztowy = address.PostCode.RemoveInvalidXmlChars()
                            }
                        };
                    }
                }
            }

            var jpkKrPdSettings = GetJpkKrPdSettings();
            if (jpkKrPdSettings?.FlatRateTaxPayer.Value ?? false)
            {
                podmiot.Znacznik_EST = 1;
            }

            // Compares the stored unit type text with the enum member's name. Only the MSSF unit
            // type sets this flag.
            if (jpkKrPdSettings?.UnitType.Value == JPK_KR_PD_UnitType.MSSF.ToString())
            {
                podmiot.Znacznik_MSSF = 1;
            }

            return podmiot;
        }

        /// <summary>
        /// All eight RPD amounts are zero for a flat-rate taxpayer, or when the export does not end
        /// on the fiscal year's last day. Otherwise each amount is the FinalAmount of the marker
        /// with symbol K_1 to K_8. A missing symbol gives 0, and a null marker list leaves the
        /// amounts as TRPD created them.
        /// </summary>
        public TRPD GetRPD(JpkExportParams exportParams)
        {
            var parameters = exportParams as JpkKrPdExportParams;
            var rpd = new TRPD();            

            var jpkKrPdSettings = GetJpkKrPdSettings();
            if ((jpkKrPdSettings?.FlatRateTaxPayer.Value ?? false) || parameters.DataDo != parameters.FiscalYearEndDate)
            {
                rpd.PrzychodyZwolZOpodat = decimal.Zero;
                rpd.PrzychodyNiepodlOpodat = decimal.Zero;
                rpd.PrzychodyPodlOpodatUjeteWKsiegach = decimal.Zero;
                rpd.KosztyNiestanowiaceKosztowUzyskaniaPrzychodow = decimal.Zero;
                rpd.KosztyNieuznawaneZaKosztyUzyskaniaPrzychodow = decimal.Zero;
                rpd.KosztyUzyskaniaPrzychodowUjeteWKsiegach = decimal.Zero;
                rpd.PrzychodyPodlOpodatNieUjeteWKsiegach = decimal.Zero;
                rpd.KosztyUzyskaniaPrzychodowNieUjeteWKsiegach = decimal.Zero;
            }
            else
            {
                var rpdAccountsMarkers = _accountsMarkersRPDService.GetRPDData();
                if (rpdAccountsMarkers != null)
                {
                    rpd.PrzychodyZwolZOpodat = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_1")?.FinalAmount ?? 0M;
                    rpd.PrzychodyNiepodlOpodat = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_2")?.FinalAmount ?? 0M;
                    rpd.PrzychodyPodlOpodatUjeteWKsiegach = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_3")?.FinalAmount ?? 0M;
                    rpd.KosztyNiestanowiaceKosztowUzyskaniaPrzychodow = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_4")?.FinalAmount ?? 0M;
                    rpd.KosztyNieuznawaneZaKosztyUzyskaniaPrzychodow = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_5")?.FinalAmount ?? 0M;
                    rpd.KosztyUzyskaniaPrzychodowUjeteWKsiegach = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_6")?.FinalAmount ?? 0M;
                    rpd.PrzychodyPodlOpodatNieUjeteWKsiegach = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_7")?.FinalAmount ?? 0M;
                    rpd.KosztyUzyskaniaPrzychodowNieUjeteWKsiegach = rpdAccountsMarkers.FirstOrDefault(x => x.Symbol == "K_8")?.FinalAmount ?? 0M;
                }
            }

            return rpd;
        }

        /// <summary>
        /// Maps the stored unit-type text to ZOiSType, and throws InvalidOperationException for any
        /// text outside the eight known names. GetZOiS uses the result to choose the row type.
        /// </summary>
        public ZOiSType GetZOiSType()
        {
            var dict = GetJpkKrPdSettings().UnitType;

            switch (dict?.Value)
            {
                case "MSSF":
                    return ZOiSType.Mssf;
                case "Pozostale":
                    return ZOiSType.Pozostale;
                case "SKOK":
                    return ZOiSType.SKOK;
                case "DomyMaklerskie":
                    return ZOiSType.DomyMaklerskie;
                case "FunduszeInwestycyjne":
                    return ZOiSType.FunduszeInwestycyjne;
                case "OPP":
                    return ZOiSType.OPP;
                case "Ubezpieczyciele":
                    return ZOiSType.Ubezpieczyciele;
                case "Banki":
                    return ZOiSType.Banki;
                default:
                    throw new InvalidOperationException($"Nieobsługiwany UnitType: {dict.Value}");
            }
        }

        /// <summary>
        /// Collects every message found instead of stopping at the first one. A missing unit type
        /// is an error, while missing account markers and an empty RPD section are warnings. The
        /// RPD warning applies only when the export ends on the fiscal-year end date, the same
        /// condition under which GetRPD reads marker amounts.
        /// </summary>
        public IList<(MessageType messageType, string message)> ValidateSettingsForJpkExport(JpkExportParams exportParams)
        {
            var jpkKrPdExportParameters = exportParams as JpkKrPdExportParams;
            var validationMessages = new List<(MessageType messageType, string message)>();
            if (!_jpkKrPdSettingsService.IsUnitTypeSelected())
            {
                validationMessages.Add((MessageType.Error, "Generowanie pliku JPK_KR_PD wymaga wskazania typu jednostki w ustawieniach JPK_KR_PD."));
            }

            if (!_jpkKrPdSettingsService.AreAnyAccountsMarkersAssignedToAccounts())
            {
                validationMessages.Add((MessageType.Warning, "Aby poprawnie wygenerować plik JPK_KR_PD należy nadać znaczniki KR lub PD do kont."));
            }

            if (!_jpkKrPdSettingsService.IsFlatRateTaxPayerOrNonZeroRPD() && jpkKrPdExportParameters.DataDo == jpkKrPdExportParameters.FiscalYearEndDate)
            {
                validationMessages.Add((MessageType.Warning, "Sekcja RPD nie została uzupełniona. Poprawny plik JPK_KR_PD powinien zawierać dane o wyjątkach podatkowych."));
            }

            return validationMessages;
        }

        public bool HasDocumentsInPeriod(JpkExportParams exportParams)
        {
            var jpkKrPdExportParams = exportParams as JpkKrPdExportParams;
            return _jpkKrPdReportDataRepository.HasDocumentsInPeriod(jpkKrPdExportParams);
        }

        /// <summary>
        /// Multiplying by 1.00M raises the decimal's scale to at least two places, so 5 becomes
        /// 5.00. Math.Round then uses banker's rounding: 2.345 becomes 2.34 and 2.355 becomes 2.36.
        /// </summary>
        private static decimal ZaokraglenieKwoty(decimal kwota)
        {
            return Math.Round(kwota * 1.00M, 2);
        }

        /// <summary>
        /// The financial year is the one containing the export end date. Callers get an
        /// ArgumentException when there is none.
        /// </summary>
        private FinancialYear GetFinancialYear(JpkExportParams exportParams)
        {
            var rokFinansowy = _periodRepository.ReadFinancialYearByDate(exportParams.DataDo);

            if (rokFinansowy == null)
            {
                throw new ArgumentException("Nie znaleziono roku finansowego dla podanej daty.");
            }

            return rokFinansowy;
        }

        /// <summary>
        /// Returns midnight on the month's last day and keeps the input's DateTimeKind. Any time of
        /// day in the input is dropped.
        /// </summary>
        private static DateTime GetLastDayOfMonthDate(DateTime date)
        {
            int lastDayOfMonth = DateTime.DaysInMonth(date.Year, date.Month);
            return new DateTime(date.Year, date.Month, lastDayOfMonth, 0, 0, 0, date.Kind);
        }

        private static string GetBRAKWhenNullOrEmpty(string opis1zapisu)
        {
            if (string.IsNullOrEmpty(opis1zapisu))
            {
                return _BRAK;
            }
            return opis1zapisu;
        }

        /// <summary>
        /// Builds the entry number. The year part is four digits when the numbering mode is 1,
        /// otherwise "MM-yy" from the period date. Posted entries look like "12/&lt;year
        /// part&gt;/Lp.2", prefixed with "P " when okresDK is 100 or more. Entries with a non-zero
        /// bufor use the evidence number instead, giving "BUFOR/&lt;evidence number&gt;/&lt;year
        /// part&gt;/Lp.2".
        /// </summary>
        private string FormatujNumerZapisuDziennika(byte numeracjaDK, int numerDK, int okresDK, DateTime dataOkresu, int pozycja, int bufor, int numer, string skrot)
        {            
            string rok;
            if (numeracjaDK == 1)
            {
                rok = dataOkresu.Year.ToString("0000");
            }
            else
            {
                rok = string.Format("{0:00}-{1:00}", dataOkresu.Month, dataOkresu.Year % 100);
            }

            if (bufor != 0)
            {
                // A negative number is formatted locally as "[R]" followed by the shortcut, a
                // space and the positive number, with no space after "[R]". For example, skrot
                // "FV" and numer -7 give "[R]FV 7". Non-negative numbers come from the
                // evidence-number service.
                var odwrocony = numer < 0 ? "[R]" : "";
                var skrotSufiksNumer = string.Format("{0} {1}", skrot, (-numer));
                var numerEwidencyjnyBufor = numer < 0 ? (odwrocony + skrotSufiksNumer) : this._fkEvidenceNumbers.GetNumerEwidencyjny(skrot, numer, dataOkresu);
                numerEwidencyjnyBufor = numerEwidencyjnyBufor.Trim();
                // Collapses runs of whitespace to single spaces, so padded shortcuts or service
                // output do not produce irregular gaps.
                numerEwidencyjnyBufor = Regex.Replace(numerEwidencyjnyBufor, @"\s+", " ");
                var znakowyNumerBufor = string.Format("BUFOR/{0}/{1}/Lp.{2}", numerEwidencyjnyBufor, rok, pozycja);

                return znakowyNumerBufor;
            }
            else
            {
                var znakowyNumer = $"{numerDK}/{rok}/Lp.{pozycja}";
                if (okresDK >= 100)
                {
                    znakowyNumer = "P " + znakowyNumer;
                }
                return znakowyNumer;
            }
        }

        #region funkcje do obsługi kodu kontrahenta/nip na potrzeby funkcji GetKontrahent
        /// <summary>
        /// Returns null for an empty NIP, a "P:" prefix or the "BRAK" placeholder. Otherwise
        /// hyphens are removed, but a "-EX" suffix is kept, and the country prefix is cut off. For
        /// example, "12-34-EX" becomes "1234-EX", while "1234-EX" with a single hyphen stays as it
        /// is.
        /// </summary>
        protected static string PrepareNipForReport(string nip, string kodKraju)
        {
            if (string.IsNullOrEmpty(nip))
            {
                return null;
            }
            if (nip.StartsWith("P:"))
            {
                return null;
            }

            nip = nip.Trim();
            if (nip.EndsWith("-EX"))
            {
                if (nip.Count(c => c == '-') > 1)
                {
                    nip = nip.Substring(0, nip.Length - 3).Replace("-", "") + "-EX";
                }
            }
            else
            {
                nip = nip.Replace("-", "");
            }
            if (nip == _BRAK)
            {
                return null;
            }
            // Removes a matching country prefix, so "DE123456789" with code "DE" becomes
            // "123456789". Greek NIPs starting with "EL" are stripped the same way when the code
            // has been turned into "GR".
            if (!string.IsNullOrEmpty(kodKraju) && nip.StartsWith(kodKraju, StringComparison.OrdinalIgnoreCase))
            {
                nip = nip.Substring(kodKraju.Length).Trim();
            }
            else if (!string.IsNullOrEmpty(kodKraju) && kodKraju.Equals(prefixGR, StringComparison.OrdinalIgnoreCase) && nip.StartsWith(prefixEL, StringComparison.OrdinalIgnoreCase))
            {
                nip = nip.Substring(prefixEL.Length).Trim();
            }
            return nip;
        }

        /// <summary>
        /// Treats a NIP as carrying a country code when, after trimming and removing hyphens, it is
        /// 6 to 15 characters long, starts with two letters and has a digit after them. For
        /// example, "DE123456789" passes and "1234567890" does not.
        /// </summary>
        protected static bool IsNipWithCountryCode(string nip)
        {
            if (string.IsNullOrEmpty(nip))
            {
                return false;
            }
            nip = nip.Trim();
            nip = nip.Replace("-", "");
            if (nip.Length < 6 || nip.Length > 15)
            {
                return false;
            }
            return nip.Substring(0, 2).All(char.IsLetter) && nip.Substring(2).Any(char.IsDigit);
        }

        /// <summary>
        /// Takes the first two characters in upper case and maps "EL" to "GR". It keeps the result
        /// only if it is a defined TKodKraju member, and otherwise returns null.
        /// </summary>
        protected static string PrepareKodKrajuForReport(string nip)
        {
            if (!IsNipWithCountryCode(nip))
            {
                return null;
            }

            nip = nip.Trim();
            var kodKraju = nip.Substring(0, 2).ToUpperInvariant();
            if (kodKraju == prefixEL)
            {
                kodKraju = prefixGR;
            }
            if (Enum.TryParse(kodKraju, out TKodKraju code) && Enum.IsDefined(typeof(TKodKraju), code))
            {
                return kodKraju;
            }

            return null;
        }

        /// <summary>
        /// Drops the "-EX" suffix from the contractor code when the NIP is empty or starts with
        /// "P:". Those are the cases in which PrepareNipForReport reports no NIP.
        /// </summary>
        protected static string PrepareKodKontrahentaForReport(string nip, string kodKontrahenta)
        {
            var preparedKodKontrahenta = kodKontrahenta.RemoveInvalidXmlChars();

            if (preparedKodKontrahenta.EndsWith("-EX"))
            {
                if (string.IsNullOrEmpty(nip) || nip.StartsWith("P:"))
                {
                    preparedKodKontrahenta = preparedKodKontrahenta.Substring(0, preparedKodKontrahenta.Length - "-EX".Length);
                }
            }

            return preparedKodKontrahenta;
        }

        #endregion


        /// <summary>
        /// Reads the JPK_KR_PD settings for the current year and the module code "FKF". On a failed
        /// read it throws InvalidOperationException carrying the first returned message. Callers
        /// read the settings' members through "?.", so a null settings object counts as every
        /// option being off.
        /// </summary>
        private JPK_KR_PD_Settings GetJpkKrPdSettings()
        {
            var operationResult = _metadataDTOService.Read(out JPK_KR_PD_Settings jpkKrPdSettings, _dateProvider.GetCurrentYearId(), new Dictionary<string, object>
            {
                ["ModuleCode"] = "FKF"
            });

            if (operationResult.IsError)
            {
                var firstError = operationResult.Messages.FirstOrDefault()?.Message;
                throw new InvalidOperationException(firstError);
            }

            return jpkKrPdSettings;
        }

        /// <summary>
        /// Joins the names of every level of the account with "/", from the synthetic account down
        /// to the account itself. For 201-3-7 it joins the names of "201", "201-3" and "201-3-7".
        /// The result is cut to 256 characters. A level the cache does not know adds an empty name.
        /// </summary>
        protected string PrepareFullAccontNameForReport((int synt, int poz1, int poz2, int poz3, int poz4, int poz5) account, IJpkKrPdDataSourceWithCache jpkCache)
        {
            var fullAccontName = string.Empty;
            var accounts = GetAllSubAccounts(account.synt, account.poz1, account.poz2, account.poz3, account.poz4, account.poz5);
            foreach (var acc in accounts)
            {
                if (fullAccontName.Length > 0)
                {
                    fullAccontName += "/";
                }
                fullAccontName += GetAccountName(acc, jpkCache);
            }

            if (fullAccontName.Length > _TZnakowyJPK_LEN)
            {
                fullAccontName = fullAccontName.Substring(0, _TZnakowyJPK_LEN);
            }
            return fullAccontName;
        }

        /// <summary>
        /// Returns the growing prefixes of the account number, skipping zero positions. For
        /// example, 201, 3, 0, 7 gives "201", "201-3" and "201-3-7". The synthetic part is not
        /// padded here, unlike in the identifiers built in GetZOiS.
        /// </summary>
        private List<string> GetAllSubAccounts(int synt, int poz1, int poz2, int poz3, int poz4, int poz5)
        {
            string[] tab = new string[6];
            tab[0] = synt.ToString();
            if (poz1 > 0)
            {
                tab[1] = poz1.ToString();
            }
            if (poz2 > 0)
            {
                tab[2] = poz2.ToString();
            }
            if (poz3 > 0)
            {
                tab[3] = poz3.ToString();
            }
            if (poz4 > 0)
            {
                tab[4] = poz4.ToString();
            }
            if (poz5 > 0)
            {
                tab[5] = poz5.ToString();
            }
            tab = tab.Where(p => !string.IsNullOrEmpty(p)).ToArray();
            List<string> accounts = new List<string>();
            string tym = "";
            foreach (string s in tab)
            {
                if (tym.Length > 0)
                {
                    tym += "-";
                }
                tym += s;
                accounts.Add(tym);
            }
            return accounts;
        }

        /// <summary>
        /// An unknown account gives an empty name. Otherwise the name comes from the last non-zero
        /// type among typ1 to typ5. Type 0, meaning none is set, or -1 uses the account's own
        /// nazwa. Any other type looks up an element name in the cache by that type and the
        /// account's last segment read as a number.
        /// </summary>
        private string GetAccountName(string account, IJpkKrPdDataSourceWithCache jpkCache)
        {
            string result = account.Split('-').LastOrDefault() ?? account;
            string tresc = string.Empty;
            AccountsPlanDTO accountData = jpkCache.GetAccountByAccountNumber(account);
            if (accountData == null)
            {
                return tresc;
            }
            var typ = new[]
            {
                (accountData.typ1, accountData.wart1),
                (accountData.typ2, accountData.wart2),
                (accountData.typ3, accountData.wart3),
                (accountData.typ4, accountData.wart4),
                (accountData.typ5, accountData.wart5)
            }.Where(t => t.Item1 != 0).ToArray().LastOrDefault();
            switch (typ.Item1)
            {
                case 0:
                case -1:
                    tresc = accountData.nazwa ?? tresc;
                    break;
                default:
                    tresc = jpkCache.GetElementNameFromCache(typ.Item1, int.Parse(result));
                    break;
            }
            return tresc;
        }

        #region Kod kraju i kod kontrahenta

        /// <summary>
        /// Greek NIPs use the prefix "EL", while the country code reported is "GR". The two prefix
        /// helpers translate between them.
        /// </summary>
        private const string prefixEL = "EL";
        private const string prefixGR = "GR";

        #endregion Kod kraju i kod kontrahenta
    }
}
