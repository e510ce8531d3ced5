// The in-memory database: markers, VAT register definitions, periods for documents, work parameters and telemetry tasks.
using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<MarkerDTO> ContractorMarkers { get; } = new List<MarkerDTO>();
        public List<MarkerDTO> DocumentMarkers { get; } = new List<MarkerDTO>();
        public List<MarkerDTO> RegisterMarkers { get; } = new List<MarkerDTO>();
        public List<MarkerDTO> SettlementMarkers { get; } = new List<MarkerDTO>();
        public List<VatRegisterDefinitionDTO> VatRegisterDefinitions { get; } = new List<VatRegisterDefinitionDTO>();
        public List<DocumentPeriod> DocumentPeriods { get; } = new List<DocumentPeriod>();
        public WorkParametersTable WorkParameters { get; } = new WorkParametersTable();
        public List<TelemetryTaskDTO> TelemetryTasks { get; } = new List<TelemetryTaskDTO>();
        public List<TelemetryDataRow> TelemetryData { get; } = new List<TelemetryDataRow>();

        /// <summary>
        /// A period in which documents of a year are dated, in the order of Number.
        /// </summary>
        public class DocumentPeriod
        {
            public int YearId { get; set; }
            public int Number { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// One value that a telemetry task collects.
        /// </summary>
        public class TelemetryDataRow
        {
            public int TaskId { get; set; }
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// The work parameters by name; a changed value raises Changed with the parameter's name.
        /// </summary>
        public class WorkParametersTable
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public event Action<string> Changed;

            public string this[string name]
            {
                get => values.TryGetValue(name, out var value) ? value : null;
                set
                {
                    if (this[name] == value)
                        return;
                    values[name] = value;
                    Changed?.Invoke(name);
                }
            }
        }
    }
}
