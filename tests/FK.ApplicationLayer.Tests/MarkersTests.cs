/*
 * Tests for the account-marker services, each run against an in-memory database that is both
 * handed to the host and inspected afterwards. Each test builds a fresh plan with Plan(), starts
 * the host on it and resolves one service from the provider. It calls that service and then
 * asserts on the returned tuples and on the database collections the service writes, such as
 * AccountMarkers, AccountMarkersExt and the RPD rows. The mask test also relies on an update bus
 * and on logging off, which clear a cache the service keeps between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Services;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    /// <summary>
    /// Accounts markers (KR/PD), overriding KR markers, RPD and account masks.
    /// </summary>
    public class MarkersTests
    {
        /// <summary>
        /// Arrangement ids passed to every marker call as the balance and profit-and-loss
        /// arrangements. Plan() registers positions only under Balance, so profit-and-loss lookups
        /// find nothing.
        /// </summary>
        private const int Balance = 10, ProfitAndLoss = 20;

        /// <summary>
        /// Builds a plan row whose segment columns come from the dash-separated account number;
        /// flags and typ1 default to zero.
        /// </summary>
        internal static AccountsPlanDTO Account(int id, string number, int yearId = 1, int flags = 0, int typ1 = 0)
        {
            // Five zeros are appended so that parts[5] exists even for a one-segment number. For
            // example, "401-2-1" becomes [401,2,1,0,0,0,0,0], giving syntet 401, wart1 2, wart2 1
            // and zeros in the rest. A non-numeric segment makes int.Parse throw.
            var parts = number.Split('-').Select(int.Parse).Concat(new int[5]).ToArray();
            return new AccountsPlanDTO { id = id, YearId = yearId, konto = number, syntet = parts[0], wart1 = parts[1], wart2 = parts[2], wart3 = parts[3], wart4 = parts[4], wart5 = parts[5], flagi = flags, typ1 = typ1 };
        }

        /// <summary>
        /// 401 with branches 401-1, 401-1-1 and the starred 401-2 with 401-2-1; 402 apart. All of 401
        /// sit in position "A.II" of the balance arrangement.
        /// </summary>
        internal static InMemoryDatabase Plan()
        {
            var db = new InMemoryDatabase { CurrentYearId = 1 };
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2026" });
            db.FinancialYears.Add(new FinancialYear { Id = 2, Name = "2027" });
            // 4010 shares the prefix 401 but is not one of its branches, so tests use it to check
            // that prefix matching does not leak markers. Flag value 2 is what makes 401-2 the
            // starred account.
            db.AccountsPlan.AddRange(new[] { Account(1, "401"), Account(2, "401-1"), Account(3, "401-1-1"), Account(4, "401-2", flags: 2), Account(5, "401-2-1"), Account(6, "402"), Account(7, "4010") });
            // Only accounts 1 to 5 get a balance position, so 402 and 4010 have no position in
            // either arrangement.
            foreach (var id in new[] { 1, 2, 3, 4, 5 })
            {
                db.ArrangementPositions.Add(new InMemoryDatabase.ArrangementPosition { YearId = 1, ArrangementId = Balance, AccountId = id, Description = "A.II" });
            }
            return db;
        }

        /// <summary>
        /// Reads number and year from the plan row so the args match the database; Single throws if
        /// the id is absent.
        /// </summary>
        private static AccountMarkersOperationArgs Args(InMemoryDatabase db, int id, string position = "A.II", int isDictionary = 0, string kr1 = null)
        {
            var a = db.AccountsPlan.Single(x => x.id == id);
            // Level counts the dashes, so "401-1-1" has level 2 and "401" has level 0.
            return new AccountMarkersOperationArgs { AccountId = id, Account = a.konto, YearId = a.YearId, Level = a.konto.Count(c => c == '-'), IsDictionary = isDictionary, Position1Description = position, JpkMarkerKR1 = kr1 };
        }

        /// <summary>
        /// Returns null when no marker row was written for the account, which the tests use to
        /// assert that nothing was written.
        /// </summary>
        private static AccountMarkersDTO Row(InMemoryDatabase db, int id) => db.AccountMarkers.SingleOrDefault(m => m.AccountId == id);

        [Fact]
        public void KRMarkerIsInheritedDownTheBranchesButNotBelowAStarredAccount()
        {
            var db = Plan();
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();

            // The tuple is (KR1, KR2, PD). Assigning to the root 401 is expected to spread the
            // marker to its branches.
            var result = service.AssignMarkersToAccounts(new[] { Args(db, 1) }, Balance, ProfitAndLoss, ("KR_A", null, null), false);

            // The result stops at the starred 401-2, so neither it nor its child 401-2-1 is
            // included, and 4010 and 402 are excluded as well.
            Assert.Equal(new[] { "401", "401-1", "401-1-1" }, result.Select(r => r.Account));
            Assert.False(Row(db, 1).Inherited);
            // The selected account is stored with Inherited false, while descendants that received
            // the marker get true.
            Assert.True(Row(db, 3).Inherited);
            Assert.Equal("KR_A", Row(db, 3).JpkMarkerKR1);
            Assert.Null(Row(db, 4));
            Assert.Null(Row(db, 7));
        }

        [Fact]
        public void NullKeepsEmptyClearsAndTextSetsAMarker()
        {
            var db = Plan();
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();
            // Assigning to 401-1 also reaches its branch 401-1-1 (id 3), which is why row 3 is
            // read below.
            service.AssignMarkersToAccounts(new[] { Args(db, 2) }, Balance, ProfitAndLoss, ("KR_A", "KR_B", null), false);

            // A null KR1 keeps KR_A, while the text KR_C replaces KR_B.
            service.AssignMarkersToAccounts(new[] { Args(db, 2) }, Balance, ProfitAndLoss, (null, "KR_C", null), false);
            Assert.Equal(("KR_A", "KR_C"), (Row(db, 3).JpkMarkerKR1, Row(db, 3).JpkMarkerKR2));

            // An empty string clears KR1 to null, and the null KR2 leaves KR_C in place.
            service.AssignMarkersToAccounts(new[] { Args(db, 2) }, Balance, ProfitAndLoss, ("", null, null), false);
            Assert.Equal((null, "KR_C"), (Row(db, 3).JpkMarkerKR1, Row(db, 3).JpkMarkerKR2));
        }

        [Fact]
        public void DeletingOrAPlaceholderPositionWritesOnlyTheSelectedAccounts()
        {
            var db = Plan();
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();
            // First puts KR_A on 401 and its non-starred branches, so the next step has inherited
            // rows to leave alone.
            service.AssignMarkersToAccounts(new[] { Args(db, 1) }, Balance, ProfitAndLoss, ("KR_A", null, null), false);

            // With the final flag true and an empty KR1, only 401 is cleared, and its branch 401-1
            // keeps KR_A.
            service.AssignMarkersToAccounts(new[] { Args(db, 1) }, Balance, ProfitAndLoss, ("", null, null), true);
            Assert.Null(Row(db, 1).JpkMarkerKR1);
            Assert.Equal("KR_A", Row(db, 2).JpkMarkerKR1);

            // An account with the placeholder position text still receives the marker, and 4010
            // next to it gets no row.
            service.AssignMarkersToAccounts(new[] { Args(db, 6, "brak definicji pozycji") }, Balance, ProfitAndLoss, ("KR_B", null, null), false);
            Assert.Equal("KR_B", Row(db, 6).JpkMarkerKR1);
            Assert.Null(Row(db, 7));
        }

        [Fact]
        public void PDMarkerGoesOnlyToTheSelectedAccountsAndNeverTogetherWithKR()
        {
            var db = Plan();
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();

            // The returned tuple is (id, account, KR1, KR2, PD). The PD marker is written to 401
            // alone and not to its branches.
            var result = service.AssignMarkersToAccounts(new[] { Args(db, 1) }, Balance, ProfitAndLoss, (null, null, "PD4"), false);

            Assert.Equal((1, "401", (string)null, (string)null, "PD4"), result.Single());
            Assert.Single(db.AccountMarkers);
            // Asking for KR and PD in one call throws, and a call with all three null returns no
            // rows.
            Assert.Throws<ArgumentException>(() => service.AssignMarkersToAccounts(new[] { Args(db, 1) }, Balance, ProfitAndLoss, ("KR_A", null, "PD4"), false));
            Assert.Empty(service.AssignMarkersToAccounts(new[] { Args(db, 1) }, Balance, ProfitAndLoss, (null, null, null), false));
        }

        [Fact]
        public void BranchesInDifferentConcretePositionsAreRefusedBeforeWriting()
        {
            var db = Plan();
            // Moving 401-1-1 to a different position makes the branches of 401 disagree on their
            // concrete position.
            db.ArrangementPositions.Single(p => p.AccountId == 3).Description = "A.III";
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();

            // The call must throw before writing anything, so the marker table stays empty.
            Assert.Throws<ArgumentException>(() => service.AssignMarkersToAccounts(new[] { Args(db, 1) }, Balance, ProfitAndLoss, ("KR_A", null, null), false));
            Assert.Empty(db.AccountMarkers);
        }

        [Fact]
        public void PreChecksOfBothMarkerServices()
        {
            var provider = FKHost.Start(Plan());
            // One "wynikowe" account flagged as non-tax and one "bilansowe" account, checked
            // together.
            var mixed = new List<AccountMarkersAvailabilityArgs>
            {
                new AccountMarkersAvailabilityArgs { AccountType = "wynikowe", Position1Description = "A.II", Position2Description = "B", NonTaxAccount = true },
                new AccountMarkersAvailabilityArgs { AccountType = "bilansowe", Position1Description = "A.II", Position2Description = "B", NonTaxAccount = false }
            };
            var markers = provider.GetRequiredService<IAccountsMarkersService>();

            // For KR the mix yields a single Critical message, while for PD it yields two
            // Information messages.
            var kr = markers.CanAssignMarkersToAccounts(mixed, JpkMarkersType.KR);
            Assert.Equal(MessageSeverity.Critical, kr.Single().Severity);
            var pd = markers.CanAssignMarkersToAccounts(mixed, JpkMarkersType.PD);
            Assert.Equal(2, pd.Count);
            Assert.All(pd, m => Assert.Equal(MessageSeverity.Information, m.Severity));
            // A lone "wynikowe" account with the placeholder position gives Information only,
            // while a dictionary element gives Critical as its first message.
            var one = markers.CanAssignMarkersToAccounts(new[] { new AccountMarkersAvailabilityArgs { AccountType = "wynikowe", Position1Description = "brak definicji pozycji", Position2Description = "B" } }, JpkMarkersType.KR);
            Assert.Equal(MessageSeverity.Information, one.Single().Severity);
            Assert.Equal(MessageSeverity.Critical, markers.CanAssignMarkersToAccounts(new[] { new AccountMarkersAvailabilityArgs { IsDictionaryElement = true, AccountType = "wynikowe" } }, JpkMarkersType.KR).First().Severity);

            // The extension service reports one Error for the mixed list and nothing for the first
            // account on its own.
            var ext = provider.GetRequiredService<IAccountsMarkersExtService>();
            Assert.Equal(MessageSeverity.Error, ext.CanAssignMarkersToAccounts(mixed).Single().Severity);
            Assert.Empty(ext.CanAssignMarkersToAccounts(mixed.Take(1).ToList()));
        }

        [Fact]
        public void KRMarkersAreCopiedDownTheBranchesOfEachRoot()
        {
            var db = Plan();
            // An existing row on 401-1-1 with a PD marker, a note and Inherited true, used to
            // check which fields the copy keeps.
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 3, Account = "401-1-1", JpkMarkerPD = "PD4", Note = "uwaga", Inherited = true });
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();

            // Roots are 401-1 with KR_A, 401-1-1 with KR_B (itself a branch of 401-1) and 402 with
            // no KR marker.
            var result = service.CopyKRMarkersToAccountsInBranches(new[] { Args(db, 2, kr1: "KR_A"), Args(db, 3, kr1: "KR_B"), Args(db, 6) }, Balance, ProfitAndLoss);

            Assert.Equal(new[] { "401-1", "401-1-1" }, result.Select(r => r.Account));
            // 401-1-1 ends with its root's KR_A rather than its own KR_B. It keeps its PD marker
            // and note, and Inherited becomes false.
            Assert.Equal(("KR_A", "PD4", "uwaga", false), (Row(db, 3).JpkMarkerKR1, Row(db, 3).JpkMarkerPD, Row(db, 3).Note, Row(db, 3).Inherited));
            Assert.Null(Row(db, 6));
        }

        [Fact]
        public void CopyPreChecks()
        {
            var db = Plan();
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();

            // An empty list and an args object with no account data each produce exactly one
            // error.
            Assert.Equal("Nie wybrano kont.", service.CanCopyKRMarkersToAccountsInBranches(new List<AccountMarkersOperationArgs>()).Errors.Single());
            Assert.Equal("Brak danych konta.", service.CanCopyKRMarkersToAccountsInBranches(new[] { new AccountMarkersOperationArgs() }).Errors.Single());
            var otherYear = Args(db, 2);
            otherYear.YearId = 2;
            // Mixing years and selecting no KR-marked account gives two errors. The validating
            // variant throws them joined by Environment.NewLine in the order shown.
            Assert.Equal(2, service.CanCopyKRMarkersToAccountsInBranches(new[] { Args(db, 1), otherYear }).Errors.Count);
            var ex = Assert.Throws<ArgumentException>(() => service.ValidateCanCopyKRMarkersToAccountsInBranches(new[] { Args(db, 1), otherYear }));
            Assert.Equal("Wybrano konta z różnych lat obrachunkowych." + Environment.NewLine + "Nie wybrano kont posiadających znacznik KR.", ex.Message);
            Assert.False(service.CanCopyKRMarkersToAccountsInBranches(new[] { Args(db, 1, kr1: "KR_A") }).HasErrors);
        }

        [Fact]
        public void AccountsWithBranchesCarryMarkersAndPositions()
        {
            var db = Plan();
            // An existing marker row on the starred 401-2 lets MarkersExist be checked.
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 4, Account = "401-2", JpkMarkerKR1 = "KR_A" });
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();

            var accounts = service.GetAccountsWithBranches(new[] { 4 }, 1, Balance, ProfitAndLoss);

            Assert.Equal(new[] { "401-2", "401-2-1" }, accounts.Select(a => a.Account));
            Assert.True(accounts[0].MarkersExist);
            // RemarksFlags carries the plan flags (2). Position 2 falls back to the placeholder
            // text because no profit-and-loss position exists.
            Assert.Equal(("KR_A", 2, "A.II", "brak definicji pozycji"), (accounts[0].JpkMarkerKR1, accounts[0].RemarksFlags, accounts[0].Position1Description, accounts[0].Position2Description));
            // Level0 to Level2 come from syntet, wart1 and wart2 of 401-2-1.
            Assert.Equal((401, 2, 1), (accounts[1].Level0, accounts[1].Level1, accounts[1].Level2));
            Assert.False(accounts[1].MarkersExist);
        }

        [Fact]
        public void MarkersFromTheAccountingCostTemplate()
        {
            var db = Plan();
            // Adds 700 in year 1 and a second 402 in year 2. The result shows that 401, 402 and
            // 700 are the accounts written, all stored in year 1 in the case of 401.
            db.AccountsPlan.AddRange(new[] { Account(8, "700"), Account(9, "402", yearId: 2) });
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();

            service.SaveAccountsMarkersFromXmlByAccountingCost(AccountingCostType.Zespol4);

            // Only these three accounts get rows; branches such as 401-1 and the account 4010 get
            // none.
            Assert.Equal(new[] { "401", "402", "700" }, db.AccountMarkers.Select(m => m.Account).OrderBy(a => a));
            Assert.Equal(("RZiS_B_II", "PD4", true, 1), (Row(db, 1).JpkMarkerKR1, Row(db, 1).JpkMarkerPD, Row(db, 1).Inherited, Row(db, 1).YearId));
            Assert.Null(Row(db, 1).JpkMarkerKR2);
            // An unknown cost-type value writes nothing further, and the count stays at 3.
            service.SaveAccountsMarkersFromXmlByAccountingCost((AccountingCostType)99);
            Assert.Equal(3, db.AccountMarkers.Count);
        }

        [Fact]
        public void TemplateNeedsAnAccountsPlan()
        {
            var db = new InMemoryDatabase { CurrentYearId = 1 };
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersService>();
            // With no accounts in the plan, the template save throws instead of doing nothing.
            Assert.Equal("Brak kont w planie kont dla danego roku.", Assert.Throws<InvalidOperationException>(() => service.SaveAccountsMarkersFromXmlByAccountingCost(AccountingCostType.Zespol5)).Message);
        }

        [Fact]
        public void OverridingKRMarkers()
        {
            var db = Plan();
            var provider = FKHost.Start(db);
            var service = provider.GetRequiredService<IAccountsMarkersExtService>();
            Assert.False(service.IsJpkKRMarkersOverridingEnabled(1));
            var settings = provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>();
            var dto = settings.GetJPKSettingsDTO(1);
            // Overriding is off until the JPK settings for the year are saved with
            // OverrideKRMarkers set.
            dto.OverrideKRMarkers.Value = true;
            settings.UpdateJPKSettings(1, dto);
            Assert.True(service.IsJpkKRMarkersOverridingEnabled(1));

            // Tuples are (account id, account number); the call stores KR1 and KR2 and returns one
            // row per account.
            var saved = service.SaveAccountsMarkersExt(new List<(int, string)> { (1, "401"), (6, "402") }, 1, "KR_A", "KR_B");
            Assert.Equal(2, saved.Count);
            // Empty text clears KR1 while null keeps KR_B. Both null returns no rows, and an empty
            // account list with a marker throws.
            saved = service.SaveAccountsMarkersExt(new List<(int, string)> { (1, "401") }, 1, "", null);
            Assert.Equal((1, "401", (string)null, "KR_B"), saved.Single());
            Assert.Empty(service.SaveAccountsMarkersExt(new List<(int, string)> { (1, "401") }, 1, null, null));
            Assert.Throws<ArgumentException>(() => service.SaveAccountsMarkersExt(new List<(int, string)>(), 1, "KR_A", null));

            // Model rows are matched to the current year's plan by account number. 999 has no plan
            // account and is skipped, as the count of 3 below shows.
            service.SaveOverriddenAccountsMarkersKRFromAccountingModelToCurrentYear(new List<AccountingModelAccountMarkersDTO>
            {
                new AccountingModelAccountMarkersDTO { Konto = "401-1", Syntet = 401, Wart1 = 1, ZnacznikJpk1 = "KR_X", ZnacznikJpk2 = "" },
                new AccountingModelAccountMarkersDTO { Konto = "999", Syntet = 999 }
            });
            var row = db.AccountMarkersExt.Single(m => m.Account == "401-1");
            // The matched row takes plan id 2, and the empty ZnacznikJpk2 is stored as null.
            Assert.Equal((2, "KR_X", (string)null), (row.AccountId, row.JpkMarkerKR1, row.JpkMarkerKR2));
            Assert.Equal(3, db.AccountMarkersExt.Count);
        }

        [Fact]
        public void RPDRowsAreSavedBySymbolAndDeleted()
        {
            var db = Plan();
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersRPDService>();

            // Rows are saved with the current year (1) and keyed by Symbol.
            service.SaveRPDData(new[] { new AccountMarkersRPDDTO { Symbol = "K_1_1", CalculatedAmount = 10 }, new AccountMarkersRPDDTO { Symbol = "K_1_2" } });
            // Saving K_1_1 again updates the existing row instead of adding one, so two rows
            // remain.
            service.SaveRPDData(new[] { new AccountMarkersRPDDTO { Symbol = "K_1_1", CalculatedAmount = 20 } });

            var rows = service.GetRPDData().ToList();
            Assert.Equal(2, rows.Count);
            Assert.All(rows, r => Assert.Equal(1, r.YearId));
            Assert.Equal(20, rows.Single(r => r.Symbol == "K_1_1").CalculatedAmount);
            service.DeleteRPDData(rows.Where(r => r.Symbol == "K_1_2"));
            Assert.Equal("K_1_1", service.GetRPDData().Single().Symbol);
            // Deleting with a null sequence throws ArgumentNullException rather than doing
            // nothing.
            Assert.Throws<ArgumentNullException>(() => service.DeleteRPDData(null));
        }

        [Fact]
        public void RPDMainRowsSumTheirSubRows()
        {
            var service = FKHost.Start(Plan()).GetRequiredService<IAccountsMarkersRPDService>();
            var rows = new List<AccountMarkersRPDDTO>
            {
                new AccountMarkersRPDDTO { Symbol = "K_1", CorrectionAmount = 7 },
                new AccountMarkersRPDDTO { Symbol = "K_1_1", CalculatedAmount = 100, CorrectionAmount = -5 },
                new AccountMarkersRPDDTO { Symbol = "K_1_2", CalculatedAmount = 50 },
                new AccountMarkersRPDDTO { Symbol = "K_2", CalculatedAmount = 3, FinalAmount = 3 }
            };

            // Main rows are recomputed from the rows whose symbol extends theirs.
            service.CalculateRPDAmounts(rows);

            // K_1 calculated is 100+50=150. Its final is the sum of the sub-row finals,
            // (100−5)+50=145, and its own correction of 7 is not added.
            Assert.Equal((150m, 145m), (rows[0].CalculatedAmount, rows[0].FinalAmount));
            Assert.Equal(95m, rows[1].FinalAmount);
            // K_2 has no sub-rows, so its preset 3 is overwritten with 0 for both amounts.
            Assert.Equal((0m, 0m), (rows[3].CalculatedAmount, rows[3].FinalAmount));
        }

        [Fact]
        public void RPDCalculatedAmountsComeFromTheTurnoverOfPDMarkedAccounts()
        {
            var db = Plan();
            db.AccountsPlan.Add(Account(8, "700"));
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 8, Account = "700", JpkMarkerPD = "PD1" });
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 3, Account = "401-1-1", JpkMarkerPD = "PD4_PB" });
            // Document 1 booked, 2 in the buffer (both of year 1), 3 booked in year 2.
            db.Documents.AddRange(new[] { new DocumentDTO { Id = 1, YearId = 1 }, new DocumentDTO { Id = 2, YearId = 1, Source = (byte)DocumentSource.Buffer }, new DocumentDTO { Id = 3, YearId = 2 } });
            // Each tuple is (document, account, side, amount). 402 carries no PD marker, so its 9
            // never counts.
            foreach (var (document, account, side, amount) in new[] { (1, "700", AccountSide.Ma, 1000m), (1, "700", AccountSide.Wn, 100m), (2, "700", AccountSide.Ma, 50m),
                (1, "401-1-1", AccountSide.Wn, 300m), (3, "401-1-1", AccountSide.Wn, 7m), (1, "402", AccountSide.Wn, 9m) })
            {
                db.AccountingRecords.Add(new AccountingRecordDTO { YearId = (short)(document == 3 ? 2 : 1), DocumentId = document, Account = account, Side = side, Amount = amount });
            }
            var service = FKHost.Start(db).GetRequiredService<IAccountsMarkersRPDService>();

            var approved = service.GetRPDCalculatedAmounts(1, false).ToDictionary(r => r.Symbol, r => r.CalculatedAmount);
            var withBuffer = service.GetRPDCalculatedAmounts(1, true).ToDictionary(r => r.Symbol, r => r.CalculatedAmount);

            Assert.Equal(12, approved.Count);
            // K_1_1 is the Ma minus Wn turnover of 700 in booked year-1 documents, 1000−100=900.
            // K_4_1 takes the 300 on 401-1-1, and the 7 booked in year 2 is excluded. All 12
            // symbols are returned even when their amount is zero, as with K_5_1.
            Assert.Equal((900m, 300m, 0m), (approved["K_1_1"], approved["K_4_1"], approved["K_5_1"]));
            // Including the buffer adds document 2's 50 to K_1_1.
            Assert.Equal(950m, withBuffer["K_1_1"]);
        }

        [Fact]
        public void MaskCheckIsCachedUntilTheAccountsPlanChangesOrTheUserLogsOff()
        {
            var db = Plan();
            var provider = FKHost.Start(db);
            var service = provider.GetRequiredService<IAccountsMaskValidationService>();
            // "401-?-1" matches 401-1-1, while "5*" and an empty mask match nothing.
            Assert.True(service.CheckIfMaskTargetsAnyAccountInSpecificYear(1, "401-?-1"));
            Assert.False(service.CheckIfMaskTargetsAnyAccountInSpecificYear(1, "5*"));
            Assert.False(service.CheckIfMaskTargetsAnyAccountInSpecificYear(1, ""));

            db.AccountsPlan.Add(Account(20, "501"));
            // Adding 501 straight to the plan does not change the answer, because the earlier
            // result is cached.
            Assert.False(service.CheckIfMaskTargetsAnyAccountInSpecificYear(1, "5*"));
            var bus = provider.GetRequiredService<IBasUpdateSubscription>();
            // Publishing a plan change for year 1 clears the cache, so the new account is seen;
            // the delete message that follows does the same.
            bus.Publish("plankont", 20, OperationType.Insert, 1);
            Assert.True(service.CheckIfMaskTargetsAnyAccountInSpecificYear(1, "5*"));
            db.AccountsPlan.RemoveAll(a => a.id == 20);
            bus.Publish("plankont", 20, OperationType.Delete, 1);
            Assert.False(service.CheckIfMaskTargetsAnyAccountInSpecificYear(1, "5*"));

            // 501 is added again without publishing; only the log-off that follows clears the
            // cached false.
            db.AccountsPlan.Add(Account(20, "501"));
            ((LoginService)provider.GetRequiredService<ILoginService>()).LogOff();
            Assert.True(service.CheckIfMaskTargetsAnyAccountInSpecificYear(1, "5*"));
        }
    }
}
