/*
 * Exercises the dictionary-elements service, its change events, the metadata operation for
 * dictionary elements with its cache, a work-parameter notification and the telemetry collector.
 * Each test starts its own host with FKHost.Start over a database built by Data() or
 * TelemetryData(). The database object stays live after start, so tests change its lists and
 * parameters directly and then check what the services see, which exposes caching where there is
 * any. Events and notifications are collected into local lists and checked in the order they
 * arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Events;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.LockService.Interfaces;
using Sage.PL.LockService.Interfaces.DTO;
using Sage.PL.LockService.Interfaces.Enums;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    public class DictionariesTests
    {
        /// <summary>
        /// Two financial years with year 2 current, markers of four kinds, three VAT register
        /// definitions and accounting arrangements split across both years. Periods are added out
        /// of number order (February before January), so the periods dictionary must sort them to
        /// match the expected order.
        /// </summary>
        private static InMemoryDatabase Data()
        {
            var db = new InMemoryDatabase { CurrentYearId = 2 };
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2025" });
            db.FinancialYears.Add(new FinancialYear { Id = 2, Name = "2026" });
            // Id 0 "(brak)" is returned only by the "(z pustym)" variant of this dictionary; the
            // inactive id 2 is still listed by both variants.
            db.ContractorMarkers.AddRange(new[] { new MarkerDTO { Id = 0, Name = "(brak)", Active = true }, new MarkerDTO { Id = 1, Name = "Dostawca", Active = true }, new MarkerDTO { Id = 2, Name = "Stary", Active = false } });
            db.DocumentMarkers.AddRange(new[] { new MarkerDTO { Id = 1, Name = "Pilny", Active = true }, new MarkerDTO { Id = 2, Name = "Archiwalny", Active = false } });
            db.RegisterMarkers.Add(new MarkerDTO { Id = 1, Name = "Import", Active = true });
            db.SettlementMarkers.Add(new MarkerDTO { Id = 3, Name = "Sporne", Active = true });
            // The definition with Blocking set is the one "Rejestry" leaves out of its elements
            // and cannot find by id.
            db.VatRegisterDefinitions.AddRange(new[] { new VatRegisterDefinitionDTO { Id = 1, Name = "Zakup" }, new VatRegisterDefinitionDTO { Id = 2, Name = "Zablokowany", Blocking = true }, new VatRegisterDefinitionDTO { Id = 3, Name = "Sprzedaż" } });
            // Year-1 arrangements must stay hidden while year 2 is current; after ChangeYear(1)
            // they replace the year-2 ones.
            db.AccountingArrangements.AddRange(new[]
            {
                new AccountingArrangementDTO { Id = 1, YearId = 2, Name = "Bilans 2026", Type = (int)AccountingArrangementType.Balance },
                new AccountingArrangementDTO { Id = 2, YearId = 2, Name = "RZiS 2026", Type = (int)AccountingArrangementType.IncomeSatement },
                new AccountingArrangementDTO { Id = 3, YearId = 1, Name = "Bilans 2025", Type = (int)AccountingArrangementType.Balance }
            });
            db.DocumentPeriods.AddRange(new[]
            {
                new InMemoryDatabase.DocumentPeriod { YearId = 2, Number = 2, Name = "Luty 2026" },
                new InMemoryDatabase.DocumentPeriod { YearId = 2, Number = 1, Name = "Styczeń 2026" },
                new InMemoryDatabase.DocumentPeriod { YearId = 1, Number = 1, Name = "Styczeń 2025" }
            });
            return db;
        }

        /// <summary>
        /// Keeps element order, so comparing with an array checks both the contents and the order
        /// of a dictionary.
        /// </summary>
        private static string[] Titles(IEnumerable<DictionaryElement> elements) => elements.Select(e => e.Title).ToArray();

        /// <summary>
        /// Each dictionary is addressed by its shortcut string, and the expectations follow the
        /// seed in Data().
        /// </summary>
        [Fact]
        public void DictionaryElementsAreReadFromTheirSources()
        {
            var service = FKHost.Start(Data()).GetRequiredService<IFKDictionaryElementsService>();

            Assert.Equal(new[] { "Dostawca", "Stary" }, Titles(service.GetElements("Znaczniki: kontrahenci")));
            Assert.Equal(new[] { "(brak)", "Dostawca", "Stary" }, Titles(service.GetElements("Znaczniki: kontrahenci (z pustym)")));
            Assert.Equal(new[] { true, false }, service.GetElements("Znaczniki: dokumenty").Select(e => e.IsActive));
            Assert.Equal(new[] { "Import" }, Titles(service.GetElements("Znaczniki: rejestry")));
            Assert.Equal(new[] { "Sporne" }, Titles(service.GetElements("Znaczniki: transakcje")));
            Assert.Equal(new[] { "Zakup", "Sprzedaż" }, Titles(service.GetElements("Rejestry")));
            Assert.Equal(new[] { "Bilans 2026" }, Titles(service.GetElements("Układy Bilansów")));
            Assert.Equal(new[] { "RZiS 2026" }, Titles(service.GetElements("Układy RZiS")));
            // Only year-2 periods appear, and they are sorted by Number even though they were
            // inserted February first.
            Assert.Equal(new[] { "Styczeń 2026", "Luty 2026" }, Titles(service.GetElements("Okresy bieżącego roku finansowego")));
            // The document-pattern dictionary yields one element per DocumentPattern enum value,
            // independent of the database.
            Assert.Equal(Enum.GetValues<DocumentPattern>().Length, service.GetElements("CharakteryDokumentu").Count());
            // The unit-type dictionary is expected to hold eight elements, whatever the seed
            // contains.
            Assert.Equal(8, service.GetElements("Typy jednostek JPK_KR_PD").Count());
            // An unknown shortcut yields an empty sequence rather than an exception.
            Assert.Empty(service.GetElements("Nieznany"));
        }

        [Fact]
        public void GetElementFindsByIdButNotByTitle()
        {
            var service = FKHost.Start(Data()).GetRequiredService<IFKDictionaryElementsService>();

            // GetElement finds the inactive id 2, so lookup by id does not filter on activity.
            Assert.Equal("Stary", service.GetElement("Znaczniki: kontrahenci", 2).Title);
            // Id 0 is absent from the plain contractor dictionary but present in the "(z pustym)"
            // variant on the next line.
            Assert.Null(service.GetElement("Znaczniki: kontrahenci", 0));
            Assert.Equal("(brak)", service.GetElement("Znaczniki: kontrahenci (z pustym)", 0).Title);
            // The blocking register definition cannot be found by its id either.
            Assert.Null(service.GetElement("Rejestry", 2));
            // Id 1 returns February, not the period whose Number is 1, so a period's id is not its
            // Number.
            Assert.Equal("Luty 2026", service.GetElement("Okresy bieżącego roku finansowego", 1).Title);
            Assert.Equal("RZiS 2026", service.GetElement("Układy RZiS", 2).Title);
            // The unit type's Shortcut is the enum member's name and its Title a longer
            // descriptive text.
            var unit = service.GetElement("Typy jednostek JPK_KR_PD", (int)JPK_KR_PD_UnitType.Pozostale);
            Assert.Equal(("Pozostale", "Pozostałe jednostki"), (unit.Shortcut, unit.Title));
            Assert.Equal("BO", service.GetElement("CharakteryDokumentu", (int)DocumentPattern.BO).Shortcut);
            // The overload taking a string does not match on title and returns null here.
            Assert.Null(service.GetElement("Znaczniki: kontrahenci", "Dostawca"));
        }

        [Fact]
        public void IsDictionaryServicedForEveryListedDictionaryOnly()
        {
            var service = FKHost.Start(Data()).GetRequiredService<IFKDictionaryElementsService>();
            // Every shortcut the service is expected to handle; the second assertion also relies
            // on the seed giving each of them at least one element.
            var names = new[] { "Znaczniki: kontrahenci", "Znaczniki: kontrahenci (z pustym)", "Znaczniki: rejestry", "Znaczniki: dokumenty", "Znaczniki: transakcje", "Rejestry", "CharakteryDokumentu", "Typy jednostek JPK_KR_PD", "Układy RZiS", "Układy Bilansów", "Okresy bieżącego roku finansowego" };

            Assert.All(names, n => Assert.True(service.IsDictionaryServiced(n)));
            Assert.All(names, n => Assert.NotEmpty(service.GetElements(n)));
            // A name outside the list is reported as not serviced.
            Assert.False(service.IsDictionaryServiced("Kontrahenci"));
        }

        [Fact]
        public void ElementChangedFollowsTableUpdatesAndYearChange()
        {
            var provider = FKHost.Start(Data());
            var service = provider.GetRequiredService<IFKDictionaryElementsService>();
            var bus = provider.GetRequiredService<IBasUpdateSubscription>();
            var changes = new List<FKDictionaryElementChangedEventArgs>();
            service.ElementChanged += (s, e) => changes.Add(e);
            // Formats each event as "shortcut:ChangeType" and clears the list, so each assertion
            // sees only the events raised since the previous call.
            string[] Seen() { var seen = changes.Select(c => c.DictionaryShortcut + ":" + c.ChangeType).ToArray(); changes.Clear(); return seen; }

            // An update on this table with "super" 110 raises Updated for both contractor-marker
            // dictionaries, plain variant first.
            bus.Publish("AMXTFK", 0, OperationType.Update, 0, new Dictionary<string, string> { ["super"] = "110" });
            Assert.Equal(new[] { "Znaczniki: kontrahenci:Updated", "Znaczniki: kontrahenci (z pustym):Updated" }, Seen());
            // The same table with "super" 200 maps to the settlement markers and reports an insert
            // as Added.
            bus.Publish("AMXTFK", 0, OperationType.Insert, 0, new Dictionary<string, string> { ["super"] = "200" });
            Assert.Equal(new[] { "Znaczniki: transakcje:Added" }, Seen());
            // The next three publications are expected to raise nothing: an unmapped "super"
            // value, a publication with no values at all, and an update of the register
            // definitions.
            bus.Publish("AMXTFK", 0, OperationType.Insert, 0, new Dictionary<string, string> { ["super"] = "7" });
            bus.Publish("AMXTFK", 0, OperationType.Delete);
            bus.Publish("defRej", 1, OperationType.Update);
            Assert.Empty(Seen());
            // A delete on the register-definition table does raise a Deleted event for "Rejestry".
            bus.Publish("defRej", 1, OperationType.Delete);
            Assert.Equal(new[] { "Rejestry:Deleted" }, Seen());
            // One arrangement table feeds both arrangement dictionaries, so one delete raises two
            // events, Balance first.
            bus.Publish("uklady", 2, OperationType.Delete);
            Assert.Equal(new[] { "Układy Bilansów:Deleted", "Układy RZiS:Deleted" }, Seen());

            // Switching the year raises Updated for the three year-dependent dictionaries in this
            // order, and later reads return year-1 data.
            provider.GetRequiredService<DateChangedProvider>().ChangeYear(1);
            Assert.Equal(new[] { "Układy RZiS:Updated", "Układy Bilansów:Updated", "Okresy bieżącego roku finansowego:Updated" }, Seen());
            Assert.Equal(new[] { "Styczeń 2025" }, Titles(service.GetElements("Okresy bieżącego roku finansowego")));
            Assert.Equal(new[] { "Bilans 2025" }, Titles(service.GetElements("Układy Bilansów")));
        }

        /// <summary>
        /// Builds a Read on /FKDictionaryElement whose first filter names the dictionary by
        /// shortcut; when active is given, a second filter is added on IsActive. For example,
        /// ReadArgs("Znaczniki: dokumenty", "false") gives the filters Shortcut eq 'Znaczniki:
        /// dokumenty' and IsActive eq false.
        /// </summary>
        private static ExecuteOperationArgs ReadArgs(string shortcut, string active = null)
        {
            var filters = new List<Filter> { new RelatedDataFilter { DataType = "Dictionary", Value = $"Shortcut eq '{shortcut}'" } };
            if (active != null)
                filters.Add(new Filter { Value = "IsActive eq " + active });
            return new ExecuteOperationArgs { DataXPath = "/FKDictionaryElement", OperationName = "Read", OperationParams = { ["Filters"] = filters.ToArray() } };
        }

        /// <summary>
        /// Casts the operation's Data to a sequence of elements, so a read that returns no such
        /// sequence fails here with an exception rather than an assertion message.
        /// </summary>
        private static string[] Read(IMetadataService metadata, ExecuteOperationArgs args)
        {
            return Titles((IEnumerable<DictionaryElement>)metadata.ExecuteOperation(args).Data);
        }

        [Fact]
        public void DictionaryElementOperationNewAndReadFiltered()
        {
            var metadata = FKHost.Start(Data()).GetRequiredService<IMetadataService>();

            // New returns a fresh DictionaryElement without touching any dictionary.
            var created = metadata.ExecuteOperation(new ExecuteOperationArgs { DataXPath = "/FKDictionaryElement", OperationName = "New" });
            Assert.IsType<DictionaryElement>(created.Data);
            Assert.Equal(new[] { "Dostawca", "Stary" }, Read(metadata, ReadArgs("Znaczniki: kontrahenci")));
            // The IsActive filter drops the inactive "Stary" and keeps "Dostawca".
            Assert.Equal(new[] { "Dostawca" }, Read(metadata, ReadArgs("Znaczniki: kontrahenci", "true")));
            Assert.Equal(new[] { "Archiwalny" }, Read(metadata, ReadArgs("Znaczniki: dokumenty", "false")));
            // With the active filter, the arrangement dictionaries still return only current-year
            // entries.
            Assert.Equal(new[] { "Bilans 2026" }, Read(metadata, ReadArgs("Układy Bilansów", "true")));
            Assert.Equal(new[] { "RZiS 2026" }, Read(metadata, ReadArgs("Układy RZiS", "true")));
        }

        [Fact]
        public void DictionaryElementOperationRefusesOtherOperationsAndUnfilteredReads()
        {
            var provider = FKHost.Start(Data());
            var metadata = provider.GetRequiredService<IMetadataService>();

            // Unsupported operations are reported through Result false, not through an exception.
            var update = metadata.ExecuteOperation(new ExecuteOperationArgs { DataXPath = "/FKDictionaryElement", OperationName = "Update" });
            Assert.False(update.Result);
            // A Read without the dictionary filter is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => metadata.ExecuteOperation(new ExecuteOperationArgs { DataXPath = "/FKDictionaryElement", OperationName = "Read" }));
            // The dictionaries are named by shortcut; a Guid alone finds none.
            var byGuid = new RelatedDataFilter { DataType = "Dictionary", Value = $"Guid eq '{Guid.NewGuid()}'" };
            Assert.True(metadata.ExecuteOperation(new ExecuteOperationArgs { DataXPath = "/FKDictionaryElement", OperationName = "Read", OperationParams = { ["Filters"] = new Filter[] { byGuid } } }).IsError);
            // The plugin is resolved directly under its path key; asked about another path, it
            // returns an error and lists no operations.
            var plugin = provider.GetRequiredKeyedService<IDataOperationsService>("/FKDictionaryElement");
            var other = plugin.ExecuteOperation(new ExecuteOperationArgs { DataXPath = "/Inne", OperationName = "Read" });
            Assert.True(other.IsError);
            Assert.Empty(plugin.GetOperations("/Inne"));
        }

        [Fact]
        public void DictionaryElementCacheEmptiesOnDictionaryChangeAndLogOff()
        {
            // The database is kept in a variable so the test can add rows after the first reads
            // have filled the cache.
            var db = Data();
            var provider = FKHost.Start(db);
            var metadata = provider.GetRequiredService<IMetadataService>();
            // These two reads load the document-marker and register dictionaries into the cache.
            Assert.Equal(new[] { "Pilny", "Archiwalny" }, Read(metadata, ReadArgs("Znaczniki: dokumenty")));
            Assert.Equal(new[] { "Zakup", "Sprzedaż" }, Read(metadata, ReadArgs("Rejestry")));

            // Rows added straight to the database are not seen by the next read, which is served
            // from the cache.
            db.DocumentMarkers.Add(new MarkerDTO { Id = 5, Name = "Nowy", Active = true });
            db.VatRegisterDefinitions.Add(new VatRegisterDefinitionDTO { Id = 4, Name = "Eksport" });
            Assert.Equal(new[] { "Pilny", "Archiwalny" }, Read(metadata, ReadArgs("Znaczniki: dokumenty")));

            // This change notice with "super" 100 empties only the document-marker entry, so
            // "Nowy" appears while the registers still show the old list.
            provider.GetRequiredService<IBasUpdateSubscription>().Publish("AMXTFK", 0, OperationType.Insert, 0, new Dictionary<string, string> { ["super"] = "100" });
            Assert.Equal(new[] { "Pilny", "Archiwalny", "Nowy" }, Read(metadata, ReadArgs("Znaczniki: dokumenty")));
            Assert.Equal(new[] { "Zakup", "Sprzedaż" }, Read(metadata, ReadArgs("Rejestry")));

            ((LoginService)provider.GetRequiredService<ILoginService>()).LogOff();
            // The LogOff above empties the whole cache, so the register added earlier is read now.
            Assert.Equal(new[] { "Zakup", "Sprzedaż", "Eksport" }, Read(metadata, ReadArgs("Rejestry")));
        }

        [Fact]
        public void ContractorVerificationSourceChangeIsNotifiedAsContractorChange()
        {
            var db = Data();
            var provider = FKHost.Start(db);
            var notices = new List<DataNotificationEventArgs>();
            // Subscribes to WorkParameter notifications, collecting every notice into the list.
            provider.GetRequiredService<IDataNotificationsService>().RegisterForDataNotifications(new[] { "WorkParameter" }, notices.Add, null);

            // Setting the verification source raises one notice; writing the same value again and
            // changing another parameter raise none, so exactly one notice is expected.
            db.WorkParameters["ContractorDataVerificationSource"] = "VIES";
            db.WorkParameters["ContractorDataVerificationSource"] = "VIES";
            db.WorkParameters["DefaultCurrency"] = "EUR";

            var notice = Assert.Single(notices);
            Assert.Equal(("WorkParameter", DataChangeType.ItemModified, "DataXPath"), (notice.DataName, notice.ChangeType, notice.RelatedDataName));
            // The notice names Contractor as related data under the "DataXPath" relation, so
            // listeners for contractors are told to refresh.
            Assert.Equal(new[] { "Contractor" }, (string[])notice.RelatedData);
        }

        /// <summary>
        /// Adds five telemetry tasks to the base data. Task 1 has never run and task 2 last ran
        /// three days ago on a one-day interval, so both FK.Dokumenty tasks are due. Task 3 is due
        /// on another track, task 4 is inactive, and task 5 ran two days ago on a thirty-day
        /// interval, so it is not due.
        /// </summary>
        private static InMemoryDatabase TelemetryData()
        {
            var db = Data();
            db.TelemetryTasks.AddRange(new[]
            {
                new TelemetryTaskDTO { Id = 1, TelemetryTrackName = "FK.Dokumenty", ExecutionIntervalDays = 1, ExecutionCount = 2, Active = true },
                new TelemetryTaskDTO { Id = 2, TelemetryTrackName = "FK.Dokumenty", ExecutionIntervalDays = 1, ExecutionCount = 5, LastExecutionDate = DateTime.Now.AddDays(-3), Active = true },
                new TelemetryTaskDTO { Id = 3, TelemetryTrackName = "FK.Rejestry", ExecutionIntervalDays = 7, ExecutionCount = 0, Active = true },
                new TelemetryTaskDTO { Id = 4, TelemetryTrackName = "FK.Dokumenty", ExecutionIntervalDays = 1, ExecutionCount = 9, Active = false },
                new TelemetryTaskDTO { Id = 5, TelemetryTrackName = "FK.Dokumenty", ExecutionIntervalDays = 30, ExecutionCount = 1, LastExecutionDate = DateTime.Now.AddDays(-2), Active = true }
            });
            // Stores one key/value row for the given task id.
            void Row(int task, string key, string value) => db.TelemetryData.Add(new InMemoryDatabase.TelemetryDataRow { TaskId = task, Key = key, Value = value });
            Row(1, "Liczba", "2"); Row(1, "Rodzaj", "FZ");
            Row(2, "Liczba", "3"); Row(2, "Rodzaj", "FS");
            Row(3, "Rejestry", "4"); Row(4, "Liczba", "100"); Row(5, "Liczba", "100");
            return db;
        }

        [Fact]
        public void TelemetrySendsTheDueTasksOfOneTrackAsOneEvent()
        {
            var db = TelemetryData();
            var provider = FKHost.Start(db);
            var telemetry = (TelemetryService)provider.GetRequiredService<ITelemetryService>();

            // The first call sends a single event that merges tasks 1 and 2 of FK.Dokumenty; task
            // 3's track waits for a later call.
            Assert.True(provider.GetRequiredService<IFKFTelemetryService>().CollectAndSendTelemetry());

            var sent = Assert.Single(telemetry.Events);
            Assert.Equal("FK.Dokumenty", sent.Name);
            // Numeric values are added (2 + 3 = 5), while text values are joined with a comma in
            // task order, giving "FZ,FS".
            Assert.Equal(new Dictionary<string, string> { ["Liczba"] = "5", ["Rodzaj"] = "FZ,FS" }, sent.Properties);
            Assert.Equal(6, sent.Metrics["ExecCount"]);
            // Only the tasks that were sent are stamped with today's date; task 5 keeps its older
            // date.
            Assert.Equal(new[] { 1, 2 }, db.TelemetryTasks.Where(t => t.LastExecutionDate?.Date == DateTime.Today).Select(t => t.Id));

            // The second call picks up the remaining due track, so each call sends at most one
            // track.
            Assert.True(provider.GetRequiredService<IFKFTelemetryService>().CollectAndSendTelemetry());
            Assert.Equal("FK.Rejestry", telemetry.Events[1].Name);
            // With nothing left due, the call still returns true but adds no event.
            Assert.True(provider.GetRequiredService<IFKFTelemetryService>().CollectAndSendTelemetry());
            Assert.Equal(2, telemetry.Events.Count);
        }

        [Fact]
        public void TelemetryUnderALockHeldElsewhereSendsNothingAndLeavesTheLock()
        {
            var db = TelemetryData();
            var provider = FKHost.Start(db);
            var locks = provider.GetRequiredService<ILockService>();
            // An exclusive lock on the collector's resource is taken in advance, so the collector
            // cannot acquire it.
            var held = new Lock { ResourceId = "FKFTelemetryService", LockMode = LockMode.Exclusive };
            locks.Lock(held);

            // Under the held lock, the call returns false, sends nothing and stamps no task.
            Assert.False(provider.GetRequiredService<IFKFTelemetryService>().CollectAndSendTelemetry());

            Assert.Empty(((TelemetryService)provider.GetRequiredService<ITelemetryService>()).Events);
            Assert.DoesNotContain(db.TelemetryTasks, t => t.LastExecutionDate?.Date == DateTime.Today);
            // The collector left the lock held; once the test releases it, collection succeeds.
            locks.Release(held);
            Assert.True(provider.GetRequiredService<IFKFTelemetryService>().CollectAndSendTelemetry());
        }
    }
}
