// Stand-in for the FK JPK_KR_PD data queries, computed from the in-memory documents and their ledger entries, opening balances,
// contractors, accounts plan and markers.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace FK.Host.Database
{
    public class JpkKrPdReportDataRepository : IJpkKrPdReportDataRepository
    {
        private readonly InMemoryDatabase db;

        public JpkKrPdReportDataRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<JpkKrPd_DziennikDTO> GetDziennik(JpkExportParams exportParams)
        {
            return Journal(exportParams.DataOd, exportParams.DataDo);
        }

        /// <summary>
        /// The ledger entries of the documents of the range, ordered by document, entry and split (a line's
        /// place in its entry); the account levels are the parts of the account number, the document kind
        /// name that of the definition of the document's year and shortcut, the header contractor its
        /// ContractorId (with "-EX" where the journal document says so).
        /// </summary>
        private List<JpkKrPd_DziennikDTO> Journal(DateTime from, DateTime to)
        {
            return DocumentsIn(from, to)
                .SelectMany(d => db.AccountingRecords.Where(r => r.YearId == d.YearId && r.DocumentId == d.Id).GroupBy(r => r.Position)
                    .SelectMany(entry => entry.Select((r, split) => Row(d, r, split))))
                .OrderBy(r => r.Id).ThenBy(r => r.Pozycja).ThenBy(r => r.Rozbicie).ToList();
        }

        private JpkKrPd_DziennikDTO Row(DocumentDTO d, AccountingRecordDTO r, int split)
        {
            var j = d as InMemoryDatabase.JournalDocument;
            var levels = (r.Account ?? "").Split('-').Select(p => int.TryParse(p, out var level) ? level : 0).Concat(new int[5]).ToArray();
            return new JpkKrPd_DziennikDTO
            {
                Id = d.Id, Nazwa = d.ReferenceNumber, DNazwa = db.DocumentDefinitions.FirstOrDefault(x => x.YearId == d.YearId && x.DocumentShortcut == d.Shortcut)?.Name, Skrot = d.Shortcut, Numer = d.Number, Zrodlo = d.Source,
                NumerDK = d.PostingJournalNumber, OkresDK = d.PostingJournalPeriod, DataOkr = d.PeriodDate, DataDok = d.DocumentDate.GetValueOrDefault(),
                DataOper = j?.OperationDate, DataKPKW = j?.KpkwDate, DataWpr = j?.EntryDate ?? d.PeriodDate.GetValueOrDefault(), Sygnatura = j?.Signature,
                Tresc = d.Description, NumerKsef = d.KsefNumber, Kontrahent = d.ContractorId > 0 ? d.ContractorId + (j?.ExContractor == true ? "-EX" : "") : null, Pozycja = (short)r.Position, Rozbicie = split,
                Opis = (r as InMemoryDatabase.JournalRecord)?.Description, Synt = string.IsNullOrEmpty(r.Account) ? (int?)null : levels[0],
                Poz1 = levels[1], Poz2 = levels[2], Poz3 = levels[3], Poz4 = levels[4], Poz5 = levels[5],
                Strona = r.Side == AccountSide.Wn ? 0 : 1, Kwota = r.Amount, Wkwota = r.CurrencyAmount.GetValueOrDefault(), Waluta = r.Currency
            };
        }

        /// <summary>
        /// The contractors the journal of the range names, once each, with their tax ids: the header
        /// contractors and those of the postings.
        /// </summary>
        public IEnumerable<JpkKrPd_KontrahentDTO> GetKontrahent(JpkExportParams exportParams)
        {
            var contractorsDictionary = db.Dictionaries.FirstOrDefault(d => d.Shortcut == "Kontrahenci")?.Id;
            return DocumentsIn(exportParams.DataOd, exportParams.DataDo)
                .SelectMany(d => db.AccountingRecords.Where(r => r.YearId == d.YearId && r.DocumentId == d.Id).Select(r => Row(d, r, 0))
                    .SelectMany(line => new[] { line.Kontrahent, PostingContractor(d.YearId, line, contractorsDictionary) }))
                .Where(c => !string.IsNullOrEmpty(c)).Distinct()
                .Select(code => new JpkKrPd_KontrahentDTO
                {
                    Pozycja = code,
                    Nip = db.Contractors.FirstOrDefault(c => c.Position.ToString() == (code.EndsWith("-EX") ? code.Substring(0, code.Length - 3) : code))?.Nip
                }).OrderBy(k => k.Pozycja).ToList();
        }

        /// <summary>
        /// The contractor code the journal gives a posting: on an account whose plan account has a level
        /// typed by the contractors dictionary, its deepest non-zero level, in the "-EX" form when the
        /// header names that contractor so.
        /// </summary>
        private string PostingContractor(short yearId, JpkKrPd_DziennikDTO line, int? contractorsDictionary)
        {
            if (!line.Synt.HasValue || !contractorsDictionary.HasValue || !db.AccountsPlan.Any(p => p.YearId == yearId
                && new[] { p.typ1, p.typ2, p.typ3, p.typ4, p.typ5 }.Contains(contractorsDictionary.Value)
                && IsPlanAccountOf(p, (line.Synt.Value, line.Poz1, line.Poz2, line.Poz3, line.Poz4, line.Poz5))))
            {
                return null;
            }
            var code = new[] { line.Poz5, line.Poz4, line.Poz3, line.Poz2, line.Poz1 }.FirstOrDefault(level => level > 0);
            return code == 0 ? null : line.Kontrahent == code + "-EX" ? line.Kontrahent : code.ToString();
        }

        /// <summary>
        /// Per account of the year of DataDo: its opening balance, the turnover of the opening-balance
        /// period (OR), of the range and from the year start to DataDo (both without OR), and its markers.
        /// </summary>
        public IEnumerable<JpkKrPd_ZOiSDTO> GetZOiS(JpkKrPdExportParams exportParams)
        {
            var year = db.FinancialYears.FirstOrDefault(y => y.BeginDate <= exportParams.DataDo.Date && exportParams.DataDo.Date <= y.EndDate);
            if (year == null)
            {
                return new List<JpkKrPd_ZOiSDTO>();
            }
            var lines = Journal(year.BeginDate, year.EndDate).Where(l => l.Synt.HasValue).Select(l => (Line: l,
                Account: (Synt: l.Synt.Value, l.Poz1, l.Poz2, l.Poz3, l.Poz4, l.Poz5),
                IsOR: year.OpeningBalancePeriod != 0 && l.OkresDK == year.OpeningBalancePeriod)).ToList();
            var balances = db.OpeningBalances.Where(b => b.YearId == year.Id).ToList();
            var accounts = balances.Select(b => (b.Synt, b.Poz1, b.Poz2, b.Poz3, b.Poz4, b.Poz5))
                .Concat(lines.Where(l => l.IsOR || PeriodDate(l.Line) <= exportParams.DataDo.Date).Select(l => l.Account))
                .Distinct().OrderBy(a => a.Synt).ThenBy(a => a.Poz1).ThenBy(a => a.Poz2).ThenBy(a => a.Poz3).ThenBy(a => a.Poz4).ThenBy(a => a.Poz5);
            var rows = new List<JpkKrPd_ZOiSDTO>();
            foreach (var account in accounts)
            {
                var accountLines = lines.Where(l => l.Account == account).ToList();
                var or = accountLines.Where(l => l.IsOR).Select(l => l.Line).ToList();
                var period = accountLines.Where(l => !l.IsOR && PeriodDate(l.Line) >= exportParams.DataOd.Date && PeriodDate(l.Line) <= exportParams.DataDo.Date).Select(l => l.Line).ToList();
                var cumulative = accountLines.Where(l => !l.IsOR && PeriodDate(l.Line) <= exportParams.DataDo.Date).Select(l => l.Line).ToList();
                var balance = balances.Where(b => (b.Synt, b.Poz1, b.Poz2, b.Poz3, b.Poz4, b.Poz5) == account).ToList();
                var (kr1, kr2, pd) = Markers(year.Id, account, exportParams.IsJpkKrMarkersOverridingEnabled);
                rows.Add(new JpkKrPd_ZOiSDTO
                {
                    synt = account.Synt, poz1 = account.Poz1, poz2 = account.Poz2, poz3 = account.Poz3, poz4 = account.Poz4, poz5 = account.Poz5,
                    wnBO = balance.Sum(b => b.Wn), maBO = balance.Sum(b => b.Ma),
                    wnOR = Sum(or, 0), maOR = Sum(or, 1),
                    wnOkres = Sum(period, 0), maOkres = Sum(period, 1),
                    wnNarastajaco = Sum(cumulative, 0), maNarastajaco = Sum(cumulative, 1),
                    znacznikJpk1 = kr1, znacznikJpk2 = kr2, znacznikJpkPD = pd
                });
            }
            return rows;
        }

        public bool HasDocumentsInPeriod(JpkKrPdExportParams exportParams)
        {
            return DocumentsIn(exportParams.DataOd, exportParams.DataDo).Any();
        }

        /// <summary>
        /// A document belongs to the day of its period, or of the document itself when it has no period.
        /// </summary>
        private static DateTime PeriodDate(JpkKrPd_DziennikDTO line)
        {
            return (line.DataOkr ?? line.DataDok).Date;
        }

        /// <summary>
        /// The booked and buffered documents (patterns aside) of the range.
        /// </summary>
        private IEnumerable<DocumentDTO> DocumentsIn(DateTime from, DateTime to)
        {
            return db.Documents.Where(d => d.Source != (byte)DocumentSource.SchemaBook
                && (d.PeriodDate ?? d.DocumentDate)?.Date >= from.Date && (d.PeriodDate ?? d.DocumentDate)?.Date <= to.Date);
        }

        private static decimal Sum(IEnumerable<JpkKrPd_DziennikDTO> lines, int side)
        {
            return lines.Where(l => side == 0 ? l.Strona == 0 : l.Strona != 0).Sum(l => l.Kwota);
        }

        /// <summary>
        /// Whether the posting account belongs to the plan account: an analytic level typed by a
        /// dictionary takes any element.
        /// </summary>
        private static bool IsPlanAccountOf(AccountsPlanDTO p, (int Synt, int Poz1, int Poz2, int Poz3, int Poz4, int Poz5) a)
        {
            return p.syntet == a.Synt && (p.wart1 == a.Poz1 || p.typ1 > 0) && (p.wart2 == a.Poz2 || p.typ2 > 0) && (p.wart3 == a.Poz3 || p.typ3 > 0)
                && (p.wart4 == a.Poz4 || p.typ4 > 0) && (p.wart5 == a.Poz5 || p.typ5 > 0);
        }

        /// <summary>
        /// The markers of the plan account the posting account belongs to; KR markers from the
        /// overriding table when overriding is on and the account has a row there. Empty markers
        /// count as none.
        /// </summary>
        private (string, string, string) Markers(int yearId, (int Synt, int Poz1, int Poz2, int Poz3, int Poz4, int Poz5) a, bool overriding)
        {
            var plan = db.AccountsPlan.Where(p => p.YearId == yearId && IsPlanAccountOf(p, a))
                .OrderBy(p => new[] { p.typ1, p.typ2, p.typ3, p.typ4, p.typ5 }.Count(t => t > 0)).FirstOrDefault();
            if (plan == null)
            {
                return (null, null, null);
            }
            var markers = db.AccountMarkers.FirstOrDefault(m => m.YearId == yearId && m.AccountId == plan.id);
            var ext = overriding ? db.AccountMarkersExt.FirstOrDefault(m => m.YearId == yearId && m.AccountId == plan.id) : null;
            return (NullIfEmpty(ext != null ? ext.JpkMarkerKR1 : markers?.JpkMarkerKR1), NullIfEmpty(ext != null ? ext.JpkMarkerKR2 : markers?.JpkMarkerKR2),
                NullIfEmpty(markers?.JpkMarkerPD));
        }

        private static string NullIfEmpty(string marker)
        {
            return string.IsNullOrEmpty(marker) ? null : marker;
        }
    }
}
