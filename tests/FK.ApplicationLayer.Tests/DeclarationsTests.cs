/*
 * Tests the declarations module of FK end to end over an in-memory database. Each test fills
 * `InMemoryDatabase` with declaration fields, attachments, OSS rows, e-declarations or JPK
 * records, starts the host on it with `StartWithDeclarations`, resolves a service and checks its
 * results, the database afterwards and the `DEKLZES` change events gathered by `Published`. The
 * XML tests write through `Serialize`, which fixes the culture and reads the file back. Field
 * numbers follow one scheme throughout: position P_n of a form is field 1000 + 10·n, so P_13 is
 * 1130.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.Common.Business.Interfaces.Bus;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.CommonDocuments.Client;
using Sage.PL.Documents;
using Sage.PL.Documents.Services;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions;
using Sage.PL.FK.Api.ApplicationLayer.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Results;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Sage.PL.Users.Interfaces.Services;
using Xunit;
using V3 = Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3;
using V4 = Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4;

namespace FK.ApplicationLayer.Tests
{
    public class DeclarationsTests
    {
        /// <summary>
        /// Namespace of the shared definition types: NIP, address and country elements are looked
        /// up under it and not under the form's own namespace.
        /// </summary>
        private const string Etd = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/";

        /// <summary>
        /// Adds one stored value of declaration `id`. Only the named argument matching the value
        /// kind is set and the rest stay null, which the validation test relies on to leave a field
        /// empty.
        /// </summary>
        private static void Field(InMemoryDatabase db, int id, int number, string text = null, double? amount = null, DateTime? date = null, int? check = null, int? integer = null, string description = null)
        {
            db.DeclarationFields.Add(new DeclarationField { DeclarationId = id, FieldNumber = number, StringValue = text, AmountValue = amount, DateValue = date, CheckValue = check, IntegerValue = integer, Description = description });
        }

        /// <summary>
        /// A value for every position of the model type, by its type, and both fields of each choice.
        /// </summary>
        private static void Positions(InMemoryDatabase db, int id, Type positions, params Type[] choices)
        {
            // Only properties named P_ followed by digits count, so int.Parse below always gets a
            // number: for "P_47" Substring(2) gives "47" and the field number is 1000 + 470 =
            // 1470.
            foreach (var p in positions.GetProperties().Where(p => Regex.IsMatch(p.Name, @"^P_\d+$")))
            {
                int number = 1000 + 10 * int.Parse(p.Name.Substring(2));
                // Fields stored before, such as the header from `Cit8eHeader`, are kept. P_1 maps
                // to 1010, which already holds the NIP, so that position is not overwritten.
                if (db.DeclarationFields.Any(f => f.DeclarationId == id && f.FieldNumber == number))
                    continue;
                // The value follows the property's CLR type. Any type other than date, decimal or
                // string gets check 1, which is why P_8 and Pouczenia are expected as "1".
                if (p.PropertyType == typeof(DateTime)) Field(db, id, number, date: new DateTime(2025, 1, 1));
                else if (p.PropertyType == typeof(decimal)) Field(db, id, number, amount: 10);
                else if (p.PropertyType == typeof(string)) Field(db, id, number, text: p.Name);
                else Field(db, id, number, check: 1);
            }
            // Each choice enum names two alternative positions by its first two names. Both are
            // stored, with 0 in the first and 12.5 in the second. The assertions then expect the
            // 12.5 one to be written and the zero one left out, as with P_47 and P_46.
            foreach (var choice in choices)
            {
                var names = Enum.GetNames(choice);
                Field(db, id, 1000 + 10 * int.Parse(names[0].Substring(2)), amount: 0);
                Field(db, id, 1000 + 10 * int.Parse(names[1].Substring(2)), amount: 12.5);
            }
        }

        /// <summary>
        /// Header of a CIT-8E in fields 1010 to 1180. 1160 is left null so the test can expect no
        /// NrLokalu element. The country row maps "Polska" to the shortcut "pl", which the XML is
        /// expected to give as "PL".
        /// </summary>
        private static void Cit8eHeader(InMemoryDatabase db, int id)
        {
            Field(db, id, 1010, "123-456-32-18");
            Field(db, id, 1020, "Firma Sp. z o.o.");
            Field(db, id, 1040, date: new DateTime(2025, 1, 1));
            Field(db, id, 1050, date: new DateTime(2025, 12, 31));
            Field(db, id, 1060, "Urząd Skarbowy");
            Field(db, id, 1061, "2206");
            Field(db, id, 1070, check: 2);
            Field(db, id, 1080, check: 1);
            Field(db, id, 1100, "Polska");
            foreach (var (n, v) in new[] { (1110, "mazowieckie"), (1120, "Warszawa"), (1130, "Warszawa"), (1140, "Prosta"), (1150, "1"), (1160, null), (1170, "Warszawa"), (1180, "00-001") })
                Field(db, id, n, v);
            db.Countries.Add(new Country { Name = "Polska", Shortcut = "pl" });
        }

        private static IServiceProvider StartWithDeclarations(InMemoryDatabase db = null)
        {
            // A test that needs no data still gets its own empty database, so nothing is shared
            // between tests through it.
            db ??= new InMemoryDatabase();
            return FKHost.Start(db);
        }

        private static List<(string, int, OperationType)> Published(IServiceProvider provider)
        {
            var published = new List<(string, int, OperationType)>();
            // Subscribe before the action under test: only events raised after this call land in
            // the returned list, which keeps filling as the test runs.
            provider.GetRequiredService<IBasUpdateSubscription>().Subscribe("DEKLZES", e => published.Add((e.TableName, e.RecordId, e.Operation)));
            return published;
        }

        private static XDocument Serialize(IServiceProvider provider, string key, int id, Guid dataGuid = default)
        {
            // A fresh GUID file name in the temp folder keeps parallel runs from writing to the
            // same file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var culture = CultureInfo.CurrentCulture;
            // pl-PL uses a decimal comma, so with it as current culture the "12.5" assertions
            // prove that amounts are written culture-independently with a dot.
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                provider.GetRequiredService<IDeclarationSerializerService>().SerializeDeclarationToXml(key, id, dataGuid, path);
                return XDocument.Load(path);
            }
            finally
            {
                // The finally block restores the culture and removes the file even when the
                // serializer throws. File.Delete does not throw for a file that was never created.
                CultureInfo.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void EDeclarationXmlOfCit8eVersion3WithAttachments()
        {
            // Declaration 1 is a version 3 CIT-8E with two attachments: declaration 2 is a CIT-EZ,
            // filled by `Positions`, and declaration 3 is an ORD-ZU whose only value is P_13
            // (field 1130).
            var db = new InMemoryDatabase();
            Cit8eHeader(db, 1);
            Positions(db, 1, typeof(V3.DeklaracjaPozycjeSzczegolowe), typeof(V3.ItemChoiceType), typeof(V3.Item1ChoiceType), typeof(V3.Item2ChoiceType), typeof(V3.Item3ChoiceType), typeof(V3.Item4ChoiceType), typeof(V3.Item5ChoiceType));
            db.DeclarationAttachments.Add(new DeclarationAttachment { ParentId = 1, DeclarationId = 2, DeclarationType = DeclarationType.CIT_EZ });
            db.DeclarationAttachments.Add(new DeclarationAttachment { ParentId = 1, DeclarationId = 3, DeclarationType = DeclarationType.ORD_ZU });
            Positions(db, 2, typeof(V3.Zalacznik_CIT_EZPozycjeSzczegolowe));
            Field(db, 3, 1130, "Uzasadnienie korekty");

            // "CIT-8E_3" picks the serializer plugin by form and version. The attachments are
            // found through their ParentId of 1, not through this key.
            var xml = Serialize(StartWithDeclarations(db), "CIT-8E_3", 1);

            XNamespace ns = "http://crd.gov.pl/wzor/2024/02/23/13324/";
            var root = xml.Root;
            Assert.Equal(ns + "Deklaracja", root.Name);
            Assert.Equal("CIT-8E", root.Element(ns + "Naglowek").Element(ns + "KodFormularza").Value);
            Assert.Equal("2206", root.Element(ns + "Naglowek").Element(ns + "KodUrzedu").Value);
            Assert.Equal("2025-01-01", root.Element(ns + "Naglowek").Element(ns + "OkresOd").Value);
            var subject = root.Element(ns + "Podmiot1");
            // The NIP was stored as "123-456-32-18", so the serializer is expected to drop the
            // dashes.
            Assert.Equal("1234563218", subject.Element((XNamespace)Etd + "OsobaNiefizyczna").Element((XNamespace)Etd + "NIP").Value);
            var address = subject.Element((XNamespace)Etd + "AdresSiedziby").Element((XNamespace)Etd + "AdresPol");
            Assert.Equal("PL", address.Element((XNamespace)Etd + "KodKraju").Value);
            Assert.Null(address.Element((XNamespace)Etd + "NrLokalu"));
            var positions = root.Element(ns + "PozycjeSzczegolowe");
            Assert.Equal("1", positions.Element(ns + "P_8").Value);
            // P_47 and P_179 hold the 12.5 of a choice, and P_46 is absent because its pair member
            // holds 0.
            Assert.Equal("12.5", positions.Element(ns + "P_47").Value);
            Assert.Null(positions.Element(ns + "P_46"));
            Assert.Equal("12.5", positions.Element(ns + "P_179").Value);
            Assert.Equal("1", root.Element(ns + "Pouczenia").Value);
            var attachments = root.Element(ns + "Zalaczniki");
            // Attachments keep their stored order: the first is the CIT-EZ, whose P_9 got the
            // decimal 10 from `Positions`, and the last is the ORD-ZU carrying the justification
            // text.
            Assert.Equal("3", attachments.Elements().First().Descendants().First(e => e.Name.LocalName == "WariantFormularza").Value);
            Assert.Equal("10", attachments.Elements().First().Descendants().First(e => e.Name.LocalName == "P_9").Value);
            Assert.Equal("Uzasadnienie korekty", attachments.Elements().Last().Descendants().First(e => e.Name.LocalName == "P_13").Value);
        }

        [Fact]
        public void EDeclarationXmlOfCit8eVersion4WithAttachments()
        {
            var db = new InMemoryDatabase();
            Cit8eHeader(db, 1);
            Positions(db, 1, typeof(V4.DeklaracjaPozycjeSzczegolowe), typeof(V4.ItemChoiceType), typeof(V4.Item1ChoiceType), typeof(V4.Item2ChoiceType), typeof(V4.Item3ChoiceType));
            // Version 4 uses its own attachment types, CIT_EZ_3_4 and ORD_ZU_3_4. The version 3
            // types are not mixed in.
            db.DeclarationAttachments.Add(new DeclarationAttachment { ParentId = 1, DeclarationId = 2, DeclarationType = DeclarationType.CIT_EZ_3_4 });
            db.DeclarationAttachments.Add(new DeclarationAttachment { ParentId = 1, DeclarationId = 3, DeclarationType = DeclarationType.ORD_ZU_3_4 });
            Positions(db, 2, typeof(V4.Zalacznik_CIT_EZPozycjeSzczegolowe));
            Field(db, 3, 1130, "Uzasadnienie");

            var xml = Serialize(StartWithDeclarations(db), "CIT-8E_4", 1);

            XNamespace ns = "http://crd.gov.pl/wzor/2024/02/23/13325/";
            Assert.Equal("4", xml.Root.Element(ns + "Naglowek").Element(ns + "WariantFormularza").Value);
            Assert.Equal("2206", xml.Root.Element(ns + "Naglowek").Element(ns + "KodUrzedu").Value);
            Assert.Equal("12.5", xml.Root.Element(ns + "PozycjeSzczegolowe").Element(ns + "P_237").Value);
            // P_240 must be the last element of the positions, so nothing may follow the final P_
            // position in version 4.
            Assert.Equal("P_240", xml.Root.Element(ns + "PozycjeSzczegolowe").Elements().Last().Name.LocalName);
            XNamespace ez = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/";
            XNamespace zu = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/ORDZU/";
            var attachments = xml.Root.Element(ns + "Zalaczniki");
            // Unlike version 3, each attachment is checked under its own schema namespace, so a
            // wrong namespace makes Element return null and the test fails.
            Assert.Equal("10", attachments.Element(ez + "Zalacznik_CIT_EZ").Element(ez + "PozycjeSzczegolowe").Element(ez + "P_9").Value);
            Assert.Equal("Uzasadnienie", attachments.Element(zu + "Zalacznik_ORD-ZU").Element(zu + "PozycjeSzczegolowe").Element(zu + "P_13").Value);
        }

        [Fact]
        public void EDeclarationXmlOfViuDoWithOssRows()
        {
            var db = new InMemoryDatabase();
            // VIU-DO fields are keyed by the values of `VIU_DO_DeclarationFieldsEnum` and not by
            // the 1000 + 10·n scheme.
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.FORMULARZ_KOREKTA, check: 1);
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.ROK, integer: 2025);
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.KWARTAL, integer: 2);
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.KODURZEDU, "1471");
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.DATAWYPELNIENIA, date: new DateTime(2025, 7, 10));
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.TYPNIP, check: 1);
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.NAZWISKOALBONAZWAPELNA, "Firma");
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.NUMERIDENTYFIKACYJNY, "1234563218");
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.DATAOD, date: new DateTime(2025, 4, 1));
            Field(db, 5, (int)VIU_DO_DeclarationFieldsEnum.DATADO, date: new DateTime(2025, 6, 30));
            var data = Guid.NewGuid();
            // The OSS rows are not stored as fields. They are tied to the declaration only through
            // DataGuid, which is passed to the serializer as dataGuid below.
            foreach (var row in new[] {
                new OSSDetailedDataDTO { section = (int)GridSections.SECTION_MSID, skrotDostawy = "DE", rodzajDostawy = "Towar", rodzajStawki = "podstawowa", stawka = 19, nettoEUR = 100, vatEUR = 19 },
                new OSSDetailedDataDTO { section = (int)GridSections.SECTION_MSID, skrotDostawy = "FR", rodzajDostawy = "Usługa", rodzajStawki = "obniżona", stawka = 5.5, nettoEUR = 200, vatEUR = 11 },
                new OSSDetailedDataDTO { section = (int)GridSections.SECTION_SUMMARY, vatEUR = 30 } })
                db.OSSData.Add(new OSSDataRow { DataGuid = data, Row = row });

            // The `Serialize` helper defaults dataGuid to Guid.Empty, which would find none of
            // these rows, so the row GUID is passed explicitly.
            var xml = Serialize(StartWithDeclarations(db), "VIU-DO_2", 5, data);

            var all = xml.Root.Descendants().ToList();
            Assert.Equal("Deklaracja", xml.Root.Name.LocalName);
            Assert.Equal("2025", all.First(e => e.Name.LocalName == "Rok").Value);
            // With FORMULARZ_KOREKTA set to 1, the purpose code is expected to be "2".
            Assert.Equal("2", all.First(e => e.Name.LocalName == "CelZlozenia").Value);
            Assert.Equal("Firma", all.First(e => e.Name.LocalName == "PelnaNazwa").Value);
            Assert.Equal(new[] { "DE", "FR" }, all.Where(e => e.Name.LocalName == "MSCONCountryCode").Select(e => e.Value));
            // Row order is kept, and "Towar" and "Usługa" are expected to map to GOODS and
            // SERVICES. The summary row adds no country or supply type, but its 30 is the VAT
            // total.
            Assert.Equal(new[] { "GOODS", "SERVICES" }, all.Where(e => e.Name.LocalName == "SupplyType").Select(e => e.Value));
            Assert.Equal("30", all.First(e => e.Name.LocalName == "TotalAmountOfVATDue").Value);
        }

        [Fact]
        public void EDeclarationXmlArgumentsAndPluginErrors()
        {
            var service = StartWithDeclarations().GetRequiredService<IDeclarationSerializerService>();
            // Id 0 and a blank path are rejected before any plugin is looked up, while a key with
            // no plugin gets its own exception type. None of these calls writes a file.
            Assert.Throws<InvalidArgumentException>(() => service.SerializeDeclarationToXml("CIT-8E_3", 0, Guid.Empty, "a.xml"));
            Assert.Throws<InvalidArgumentException>(() => service.SerializeDeclarationToXml("CIT-8E_3", 1, Guid.Empty, " "));
            Assert.Throws<PluginForEDeclarationException>(() => service.SerializeDeclarationToXml("PIT-4R_1", 1, Guid.Empty, "a.xml"));
        }

        [Fact]
        public void ValidateDataGoesToThePluginOfTypeAndVersion()
        {
            var db = new InMemoryDatabase();
            // 1010 holds an empty string and 1040 holds no value at all, so both count as
            // unfilled: field 1010 is position 1 and 1040 is position 4. Both 1070 and 1080 hold
            // 1, which the validator reports as a wrong value pair.
            Field(db, 1, 1010, "");
            Field(db, 1, 1040);
            Field(db, 1, 1050, date: new DateTime(2025, 12, 31));
            Field(db, 1, 1070, check: 1);
            Field(db, 1, 1080, check: 1);
            // Positions 119 and 120 (2190, 2200) are zero while 121 (2210) holds 5. Version 3
            // reports the empty position 119 and version 4 does not, so the rule depends on the
            // plugin version.
            Field(db, 1, 2190, integer: 0);
            Field(db, 1, 2200, amount: 0);
            Field(db, 1, 2210, amount: 5);
            var service = StartWithDeclarations(db).GetRequiredService<IDeclarationsService>();

            Assert.Equal(new[] { "CIT-8E: Nie wypełniono pola wymaganego 1.", "CIT-8E: Nie wypełniono pola wymaganego 4.", "CIT-8E: Nieprawidłowa wartość w polu nr 7 lub polu nr 8." },
                service.ValidateData(1, (int)DeclarationType.CIT8E, 4, null).Errors);
            Assert.Equal(new[] { "CIT-8E: Nie wypełniono pola wymaganego 1.", "CIT-8E: Nie wypełniono pola wymaganego 4.", "CIT-8E: Nie wypełniono pola wymaganego 119.", "CIT-8E: Nieprawidłowa wartość w polu nr 7 lub polu nr 8." },
                service.ValidateData(1, (int)DeclarationType.CIT8E, 3, null).Errors);
            // The same data checked as ORD-ZU goes to a different plugin, which gives its own
            // prefix and its own required fields.
            Assert.Equal(new[] { "ORD-ZU: Nie wypełniono pola wymaganego 1.", "ORD-ZU: Nie wypełniono pola wymaganego 5." }, service.ValidateData(1, (int)DeclarationType.ORD_ZU, 3, null).Errors);

            // An empty sequence position whose next positions are zero or not stored is no error.
            Field(db, 2, 2190, integer: 0);
            // Declaration 2 stores only zero positions, 119/120 and 163/164 (2630, 2640), with
            // nothing non-zero after them. It has no header fields, yet both versions return no
            // errors.
            Field(db, 2, 2200, amount: 0);
            Field(db, 2, 2630, integer: 0);
            Field(db, 2, 2640, amount: 0);
            Assert.Empty(service.ValidateData(2, (int)DeclarationType.CIT8E, 3, null).Errors);
            Assert.Empty(service.ValidateData(2, (int)DeclarationType.CIT8E, 4, null).Errors);
        }

        [Fact]
        public void ValidateDataOfUnknownTypeOrTypeWithoutPlugin()
        {
            var service = StartWithDeclarations().GetRequiredService<IDeclarationsService>();
            // An unknown type id and a type with no plugin come back as error text in Errors, not
            // as exceptions.
            Assert.Equal(new[] { "Nieznany typ deklaracji o identyfikatorze 999" }, service.ValidateData(1, 999, 1, null).Errors);
            Assert.Equal(new[] { "W module brak wtyczki do kontroli poprawności deklaracji typu PIT-5KR" }, service.ValidateData(1, (int)DeclarationType.PIT_5KR, 1, 2).Errors);
        }

        private static (IServiceProvider, InMemoryDatabase) StartWithDeletable()
        {
            var db = new InMemoryDatabase();
            var eGuid = Guid.NewGuid();
            // Declaration 1 is linked to an e-declaration registered under this name and GUID.
            // Declaration 2 is linked to a JPK record, and declaration 3 is unlinked with one
            // field, so a delete has to remove all three kinds.
            ClientFacade.AddDeclaration("E" + eGuid, new CIdentifier(eGuid));
            var jpk = new JpkReportRecord { JpkReportRecordGuid = Guid.NewGuid() };
            db.JpkReportRecords.Add(jpk);
            db.Declarations.Add(new DeclarationDTO { Id = 1, UniqueDeclarationName = "CIT-8 2025", EDeclarationGuid = eGuid });
            db.Declarations.Add(new DeclarationDTO { Id = 2, UniqueDeclarationName = "JPK_VAT 01/2025", JpkGuid = jpk.JpkReportRecordGuid });
            db.Declarations.Add(new DeclarationDTO { Id = 3, UniqueDeclarationName = "VAT-7 01/2025" });
            Field(db, 3, 1010, "x");
            return (StartWithDeclarations(db), db);
        }

        [Fact]
        public void DeleteDeclarationsDeletesLinkedDocumentsFirstAndPublishes()
        {
            var (provider, db) = StartWithDeletable();
            var eGuid = db.Declarations[0].EDeclarationGuid.Value;
            var progress = new List<int>();
            var published = Published(provider);

            // `SyncProgress` records reports in call order, so the progress sequence can be
            // compared exactly.
            var results = provider.GetRequiredService<IDeclarationsService>().DeleteDeclarations(new[] { 1, 2, 3 }, new SyncProgress(progress), null);

            Assert.All(results, r => Assert.Equal(DeclarationDeleteStatus.Deleted, r.DeleteStatus));
            // Declaration 3 has no e-declaration, so its e-status stays Unknown even though it is
            // deleted.
            Assert.Equal(new[] { DeclarationDeleteStatus.Deleted, DeclarationDeleteStatus.Deleted, DeclarationDeleteStatus.Unknown }, results.Select(r => r.EDeleteStatus));
            Assert.Empty(db.Declarations);
            Assert.Empty(db.JpkReportRecords);
            Assert.Empty(db.DeclarationFields);
            Assert.False(provider.GetRequiredService<IDeclarationsService>().CheckEDeclarationExistsByGuid(eGuid));
            // Six steps with integer percentages truncated: 1·100/6 = 16, 2 → 33, 3 → 50, then 66,
            // 83, 100. The values 50 and 100 are each reported twice.
            Assert.Equal(new[] { 16, 33, 50, 50, 66, 83, 100, 100 }, progress);
            // One Delete event per declaration, in the order of the ids passed.
            Assert.Equal(new[] { ("DEKLZES", 1, OperationType.Delete), ("DEKLZES", 2, OperationType.Delete), ("DEKLZES", 3, OperationType.Delete) },
                published);
        }

        [Fact]
        public void DeleteStopsAtALinkedEDeclarationThatCannotBeDeleted()
        {
            var (provider, db) = StartWithDeletable();
            // A GUID that was never registered makes deleting the linked e-declaration fail.
            db.Declarations[0].EDeclarationGuid = Guid.NewGuid();
            var published = Published(provider);

            var results = provider.GetRequiredService<IDeclarationsService>().DeleteDeclarations(new[] { 1, 2, 3 }, null, null);

            // The failure stops the whole batch: declaration 1 keeps DeleteStatus Unknown, all
            // three records remain and no event is published.
            Assert.Equal(DeclarationDeleteStatus.Error, results[0].EDeleteStatus);
            Assert.Equal(DeclarationDeleteStatus.Unknown, results[0].DeleteStatus);
            Assert.StartsWith("Nie udało się usunąć e-Deklaracji", results[0].Message);
            Assert.Equal(3, db.Declarations.Count);
            Assert.Empty(published);
        }

        [Fact]
        public void DeleteIsAbortedByCancellation()
        {
            var (provider, db) = StartWithDeletable();
            // A token that is already cancelled aborts before anything is deleted.
            var results = provider.GetRequiredService<IDeclarationsService>().DeleteDeclarations(new[] { 1, 2, 3 }, null, new CancellationToken(true));
            Assert.True(results.Aborted);
            Assert.Equal(3, db.Declarations.Count);
        }

        [Fact]
        public void CanDeleteDeclarationsReportsEveryObstacle()
        {
            var (provider, db) = StartWithDeletable();
            var rights = provider.GetRequiredService<PermissionsManager>();
            // Declaration 4 has both a downloaded UPO and a cloud send, and its expected obstacle
            // is the UPO, so that one is reported first. Declaration 8 is never queried, so only
            // the record count shows it untouched.
            db.Declarations.AddRange(new[]
            {
                new DeclarationDTO { Id = 4, IsUPODownloaded = true, SentToCloud = true },
                new DeclarationDTO { Id = 5, State = DeclarationStatus.Confirmed },
                new DeclarationDTO { Id = 6, SentToCloud = true },
                new DeclarationDTO { Id = 7, EStatus = DeclarationEStatus.WaitingForDownloadUPO },
                new DeclarationDTO { Id = 8, State = DeclarationStatus.Confirmed }
            });
            // Denying these three rights makes declarations 1 and 2 report rights obstacles,
            // linked to their e-declaration and JPK record respectively.
            rights.Deny("{'SymfoniaERP':'DEK_ZTW'}");
            rights.Deny("c88c76bf-b0dc-4ee5-ab53-d45276c665b6");
            rights.Deny("C26BD83C-2E03-4E2C-BA3D-17DC40EB141F");

            var results = provider.GetRequiredService<IDeclarationsService>().CanDeleteDeclarations(new[] { 1, 2, 3, 4, 5, 6, 7 }, null, null);

            Assert.Equal(new[] { DeclarationDeleteObstacle.NoStronglyAuthentication, DeclarationDeleteObstacle.NoJPKDelete, DeclarationDeleteObstacle.None,
                DeclarationDeleteObstacle.TaxDeclarationUPO, DeclarationDeleteObstacle.ConsolidatedTaxDeclaration, DeclarationDeleteObstacle.SentTaxDeclaration,
                DeclarationDeleteObstacle.WaitingForDownloadUPO }, results.Select(r => r.DeleteObstacle));
            // The unlinked declaration 3 has no obstacle, and its status stays Unknown rather than
            // becoming a delete status.
            Assert.Equal(DeclarationDeleteStatus.Unknown, results[2].DeleteStatus);
            Assert.All(results.Where(r => r.DeclarationId != 3), r => Assert.Equal(DeclarationDeleteStatus.CannotDelete, r.DeleteStatus));
            // CanDeleteDeclarations only reports: all eight records are still there.
            Assert.Equal(8, db.Declarations.Count);
        }

        [Fact]
        public void CanConfirmDeclarationByTypeAndConfirmedDeclarationOfThePeriod()
        {
            var db = new InMemoryDatabase();
            var january = new DateTime(2025, 1, 1);
            db.Declarations.Add(new DeclarationDTO { Id = 1, DeclarationType = DeclarationType.CIT, PeriodDate = january, State = DeclarationStatus.Confirmed });
            db.Declarations.Add(new DeclarationDTO { Id = 2, DeclarationType = DeclarationType.CIT, PeriodDate = january.AddDays(20), Buffer = true });
            db.Declarations.Add(new DeclarationDTO { Id = 3, DeclarationType = DeclarationType.VAT, PeriodDate = january, IsCorrection = true });
            db.Declarations.Add(new DeclarationDTO { Id = 4, DeclarationType = DeclarationType.PIT4R, PeriodDate = january.AddMonths(1) });
            var service = StartWithDeclarations(db).GetRequiredService<IDeclarationsService>();

            // The period matches by period and not by exact date: a confirmed CIT of 1 January is
            // found for 6 January.
            Assert.True(service.CheckConfirmedDeclarationExistsOnTheTimePeriod(DeclarationType.CIT, january.AddDays(5)));
            Assert.False(service.CheckConfirmedDeclarationExistsOnTheTimePeriod(DeclarationType.VAT, january));
            var cit = service.CanConfirmDeclaration(2);
            Assert.True(cit.CanConfirm);
            // Declaration 2 is a CIT of 21 January, in the same period as confirmed declaration 1
            // and taken from the buffer. It may be confirmed, but only after a question built from
            // both warnings joined by new lines.
            Assert.Equal(string.Join(Environment.NewLine, "UWAGA! Deklaracja zawiera dane z bufora.", "Istnieje już zatwierdzona deklaracja CIT za dany okres.", "Czy na pewno chcesz zatwierdzić tę deklarację?"), cit.Question);
            var vat = service.CanConfirmDeclaration(3);
            // A VAT correction needs a confirmed VAT of its period. Declaration 3 is the only VAT,
            // so it is refused with a message and not a question.
            Assert.False(vat.CanConfirm);
            Assert.Equal(string.Join(Environment.NewLine, "Nie znaleziono zatwierdzonej deklaracji VAT za dany okres.", "Deklaracja nie zostanie zatwierdzona."), vat.Message);
            var pit = service.CanConfirmDeclaration(4);
            Assert.True(pit.CanConfirm);
            Assert.Null(pit.Question);
            // An id with no record throws instead of returning a refusal.
            Assert.Throws<ArgumentException>(() => service.CanConfirmDeclaration(99));
        }

        [Fact]
        public void DeclarationRecordsAndRights()
        {
            var db = new InMemoryDatabase();
            db.Declarations.Add(new DeclarationDTO { Id = 1, EStatus = DeclarationEStatus.Sent, JpkStatus = DeclarationEStatus.UPODownloaded });
            var provider = StartWithDeclarations(db);
            var service = provider.GetRequiredService<IDeclarationsService>();
            var jpkGuid = Guid.NewGuid();
            var published = Published(provider);

            Assert.Equal(DeclarationEStatus.Sent, service.GetEDeclarationStatus(1));
            // The stored JpkStatus of UPODownloaded is not reported while the declaration has no
            // JpkGuid. It is reported once the GUID is set below.
            Assert.Null(service.GetDeclarationJPKStatus(1));
            service.UpdateDeclarationJPKGuid(1, jpkGuid);
            service.SaveStatusEDeclaration(1, (int)DeclarationEStatus.WaitingForDownloadUPO);
            Assert.Equal(jpkGuid, service.GetDeclaration(1).JpkGuid);
            Assert.Equal(DeclarationEStatus.UPODownloaded, service.GetDeclarationJPKStatus(1));
            Assert.Equal(DeclarationEStatus.WaitingForDownloadUPO, service.GetEDeclarationStatus(1));
            // Setting the JPK GUID and the e-status together publish exactly one Insert event for
            // record 1.
            Assert.Equal(("DEKLZES", 1, OperationType.Insert), published.Single());

            var eGuid = Guid.NewGuid();
            ClientFacade.AddDeclaration("CIT-8 " + eGuid, new CIdentifier(eGuid));
            Assert.True(service.CheckEDeclarationExists("CIT-8 " + eGuid, out var identifier));
            Assert.Equal(eGuid, identifier.GuidId);
            Assert.False(service.CheckEDeclarationExists("brak " + eGuid, out var none));
            Assert.Null(none);
            Assert.True(service.CheckEDeclarationExistsByGuid(eGuid));
            // Deleting by identifier returns true the first time and false once the e-declaration
            // is gone.
            Assert.True(service.DeleteDeclaration(identifier));
            Assert.False(service.CheckEDeclarationExistsByGuid(eGuid));
            Assert.False(service.DeleteDeclaration(identifier));

            Assert.Equal(DeclarationType.VAT_INVOICES, service.GetDeclarationTypeForJPKReportType(ReportType.Invoices));
            Assert.Equal(DeclarationType.VAT_FA, service.GetDeclarationTypeForJPKReportType(ReportType.FixedAssets));
            // Report types without a declaration type map to UnknownType and do not throw.
            Assert.Equal(DeclarationType.UnknownType, service.GetDeclarationTypeForJPKReportType(ReportType.Accounts));
            Assert.False(service.RDFDeclarationsLicenced());
            Assert.Equal(ClientFacade.IsElectronicTaxDeclarationEnabled, service.RDFDeclarationsEnabled());
        }

        [Fact]
        public void AccessChecksFollowTheUsersRights()
        {
            var provider = StartWithDeclarations();
            var service = provider.GetRequiredService<IDeclarationsService>();
            var rights = provider.GetRequiredService<PermissionsManager>();
            // With no right denied, all five checks pass.
            Assert.True(service.CheckUserHasJPKReportsAccess() && service.CheckUserHasEDeclarationsAccess() && service.CheckPermissionToRDFModuleAccess()
                && service.CheckPermissionToJPKAccess() && service.CheckPermissionToJPKDelete());

            rights.Deny("9497e506-31a3-41ff-aad3-b29716391b78");
            rights.Deny("C26BD83C-2E03-4E2C-BA3D-17DC40EB141F");
            // Each check follows only some rights: after these two denials the JPK report access
            // still holds, until the third right is denied below.
            Assert.False(service.CheckUserHasEDeclarationsAccess());
            Assert.False(service.CheckPermissionToJPKDelete());
            Assert.True(service.CheckUserHasJPKReportsAccess());

            rights.Deny("ec44dc5a-8962-4e0a-9e31-225a06269573");
            Assert.False(service.CheckUserHasJPKReportsAccess());
            Assert.False(service.CheckPermissionToRDFModuleAccess());
            Assert.True(service.CheckPermissionToJPKAccess());
        }

        /// <summary>
        /// Minimal document that is its own documents type. The GUID given to the constructor
        /// becomes the type id, which decides whether a change concerns declarations.
        /// </summary>
        private class Document : IDocument, IDocumentsType
        {
            public Document(Guid type) { Id = new CIdentifier(type); }
            public IDocumentsType DocumentsType => this;
            public IIdentifier Id { get; }
        }

        [Fact]
        public void DocumentsChangeOfADeclarationRaisesEDeclarationChanged()
        {
            var service = StartWithDeclarations().GetRequiredService<IDeclarationsService>();
            var raised = new List<DeclarationChangedEventArgs>();
            service.EDeclarationChanged += (s, e) => raised.Add(e);
            var id = new Sage.PL.Common.Business.Interfaces.Common.Identifier(7, Guid.NewGuid());

            // A change to a document of an unrelated type must raise nothing.
            FDocuments.RaiseDocumentsChanged(this, new ElementsChangedEventArgs<IDocument> { Elements = { new Document(Guid.NewGuid()) }, IdsList = { id } });
            Assert.Empty(raised);
            // Only a JPK VAT document type leads to `EDeclarationChanged`. The event carries the
            // change's identifier and change type and is marked local.
            FDocuments.RaiseDocumentsChanged(this, new ElementsChangedEventArgs<IDocument>
            {
                Elements = { new Document(Sage.PL.DocumentsSystem.DocumentsHierarchy.Types.Jpk.JpkVat7.Guid) }, IdsList = { id }, ChangeType = ElementsChangeType.Deleted
            });

            var args = Assert.Single(raised);
            Assert.Equal((7, id.GuidId), (args.Identifiers.Single().IntId, args.Identifiers.Single().GuidId));
            Assert.Equal(ElementsChangeType.Deleted, args.ChangeType);
            Assert.True(args.IsLocal);
        }

        [Fact]
        public void ExportedJpkReportIsSavedAndTheChangeIsPublished()
        {
            var db = new InMemoryDatabase();
            var provider = StartWithDeclarations(db);
            var record = new JpkReportRecord { JpkReportRecordGuid = Guid.NewGuid() };
            var published = Published(provider);

            // Export stores the same record instance and publishes an Insert with record id 0 in
            // the `DEKLZES` table.
            provider.GetRequiredService<JpkToXmlExportService>().Export(record);

            Assert.Same(record, db.JpkReportRecords.Single());
            Assert.Equal(("DEKLZES", 0, OperationType.Insert), published.Single());
        }

        [Fact]
        public void Cit8WzSumsAreComparedWithTheEdpEntriesOfTheYear()
        {
            var db = new InMemoryDatabase();
            // Declaration 1 is dated June 2025 and lies in financial year 1. Its template "3" and
            // amount fields 1140, 1210 and 1280 are compared with EDP entry sums.
            db.FinancialYears.Add(new FinancialYear { Id = 1, BeginDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) });
            db.Declarations.Add(new DeclarationDTO { Id = 1, PeriodDate = new DateTime(2025, 6, 1) });
            db.DeclarationTemplates.Add(new DeclarationTemplate { DeclarationId = 1, Template = "3" });
            Field(db, 1, 1140, amount: 70);
            Field(db, 1, 1210, amount: 50);
            Field(db, 1, 1280, amount: 30);
            // Every entry is dated 1 March of the given year in document year 1. `settled` sets
            // SettledAfterAccYear.
            void Entry(EDPCategory category, double amount, int document, int settled = 0, int year = 2025) =>
                db.EDPEntries.Add(new EDPEntry { Category = category, Date = new DateTime(year, 3, 1), Amount = amount, DocumentID = document, DocumentYearID = 1, SettledAfterAccYear = settled });
            Entry(EDPCategory.EDPCategory2_1_B, 100, 1);
            Entry(EDPCategory.EDPCategory2_1_D, 30, 1, settled: 1);
            Entry(EDPCategory.EDPCategory2_1_C, 60, 2);
            Entry(EDPCategory.EDPCategory2_1_E, 5, 3, settled: 1);
            // This 1000 is dated 2024, outside the financial year, so the 2025 C entries sum to 60
            // only.
            Entry(EDPCategory.EDPCategory2_1_C, 1000, 4, year: 2024);
            var service = StartWithDeclarations(db).GetRequiredService<ICIT8ValidatorService>();

            // The result is a bit set of mismatched sections: with 1210 at 50 against the 60 of C
            // and no 1350 against the 5 of E, sections 2 and 4 are flagged.
            Assert.Equal((int)(CITWZSections.Section2 | CITWZSections.Section4), service.ValidateCITWZSums(1));
            db.DeclarationFields.Single(f => f.FieldNumber == 1210).AmountValue = 60;
            Field(db, 1, 1350, amount: 5);
            // Setting 1210 to 60 and adding 1350 at 5 clears both flags, giving 0.
            Assert.Equal(0, service.ValidateCITWZSums(1));
        }

        [Fact]
        public void GridMetadataNavigationStyleAndCorrectedFilter()
        {
            // Several UI metadata services are registered, and the declaration one is picked by
            // its concrete type.
            var service = StartWithDeclarations().GetServices<IUIMetadataService>().OfType<DeclarationUIMetadataService>().Single();
            var args = new ExecuteUIOperationArgs
            {
                UIMetadata = "<UI><Part Name=\"PartFGrid\" FilterString=\"x\" /></UI>",
                OperationName = "Edit",
                OperationParams = { ["IsEdited"] = true, ["ShowOnlyCorrected"] = true }
            };

            var grid = XElement.Parse(service.GetUIMetadata(args).UIMetadata).Element("Part");
            // Edit with IsEdited true gives cell navigation, and ShowOnlyCorrected replaces the
            // existing filter "x" with the Corrected filter.
            Assert.Equal("Cell", (string)grid.Attribute("NavigationStyle"));
            Assert.Equal("[Corrected] = true", (string)grid.Attribute("FilterString"));

            args.OperationParams["IsEdited"] = false;
            args.OperationParams["ShowOnlyCorrected"] = false;
            grid = XElement.Parse(service.GetUIMetadata(args).UIMetadata).Element("Part");
            // With both flags false, the filter attribute is removed entirely, not left as "x".
            Assert.Equal("None", (string)grid.Attribute("NavigationStyle"));
            Assert.Null(grid.Attribute("FilterString"));

            args.OperationName = "Save";
            args.OperationParams.Remove("ShowOnlyCorrected");
            args.UIMetadata = "<UI><Part Name=\"PartFGrid\" FilterString=\"x\" /></UI>";
            // An operation other than Edit returns the metadata unchanged, and null metadata comes
            // back as null.
            Assert.Equal("<Part Name=\"PartFGrid\" FilterString=\"x\" />", XElement.Parse(service.GetUIMetadata(args).UIMetadata).Element("Part").ToString());
            args.UIMetadata = null;
            Assert.Null(service.GetUIMetadata(args).UIMetadata);
        }

        /// <summary>
        /// Records each report at once on the calling thread. Progress&lt;T&gt; would instead post
        /// the callback through the synchronization context or the thread pool, so its list could
        /// still be incomplete or out of order when the assertions run.
        /// </summary>
        private class SyncProgress : IProgress<int>
        {
            private readonly List<int> reports;
            public SyncProgress(List<int> reports) { this.reports = reports; }
            public void Report(int value) => reports.Add(value);
        }
    }
}
