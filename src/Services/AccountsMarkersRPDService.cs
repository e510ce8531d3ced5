/*
 * Reads, saves, deletes and calculates RPD rows. Reads and saves work on the current year from the
 * date provider, and saves and deletes each run inside a transaction scope. A save updates the
 * rows whose Symbol already exists and inserts the rest. Calculated amounts come from PD marker
 * balances, grouped through a fixed static mapping of row symbols to PD marker lists.
 * CalculateRPDAmounts then rolls the sub-row amounts up into the main rows in memory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Transactions;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Odpowiedzialna za operacje na tabeli SC_FK_AccountsMarkersRPD
    /// </summary>
    public class AccountsMarkersRPDService :
        IAccountsMarkersRPDService
    {
        private readonly IGenericRepository<AccountMarkersRPDDTO> _repository;
        private readonly IRPDDataRepository _rpdRepository;
        private readonly IDateProvider _dateProvider;

        /// <summary>
        /// Built once in the static constructor and read-only afterwards. Each symbol maps to the
        /// sign rule and to the PD marker strings whose balances add up to its amount.
        /// </summary>
        private static readonly ReadOnlyDictionary<string, (RPDMarkerType type, string[] markers)> _rpdMappings;

        static AccountsMarkersRPDService()
        {
            var pdMarkers1 = new[] { "PD1", "PD1_PB" };
            var pdMarkers2 = new[] { "PD1_1", "PD1_PB_1" };
            var pdMarkers3 = new[] { "PD1_2", "PD1_PB_2" };
            var pdMarkers4 = new[] { "PD1_3", "PD1_PB_3" };
            
            var pdMarkers5 = new[] { "PD2", "PD2_PB" };

            var pdMarkers6 = new[] { "PD3_PB" };

            var pdMarkers7 = new[] { "PD4", "PD4_PB" };
            var pdMarkers8 = new[] { "PD4_1", "PD4_PB_1" };
            var pdMarkers9 = new[] { "PD4_2", "PD4_PB_2" };
            var pdMarkers10 = new[] { "PD4_3", "PD4_PB_3" };
            
            var pdMarkers11 = new[] { "PD5", "PD5_PB" };

            var pdMarkers12 = new[] { "PD6_PB" };
            
            // The Revenue or Cost choice here decides the sign of the balance in
            // CalculateAmountForMarkers.
            var mappings = new Dictionary<string, (RPDMarkerType type, string[] markers)>
            {
                { "K_1_1", (RPDMarkerType.Revenue, pdMarkers1) },
                { "K_1_2", (RPDMarkerType.Revenue, pdMarkers2) },
                { "K_1_3", (RPDMarkerType.Revenue, pdMarkers3) },
                { "K_1_4", (RPDMarkerType.Revenue, pdMarkers4) },
                { "K_2_1", (RPDMarkerType.Revenue, pdMarkers5) },
                { "K_3_1", (RPDMarkerType.Revenue, pdMarkers6) },
                { "K_4_1", (RPDMarkerType.Cost, pdMarkers7) },
                { "K_4_2", (RPDMarkerType.Cost, pdMarkers8) },
                { "K_4_3", (RPDMarkerType.Cost, pdMarkers9) },
                { "K_4_4", (RPDMarkerType.Cost, pdMarkers10) },
                { "K_5_1", (RPDMarkerType.Cost, pdMarkers11) },
                { "K_6_1", (RPDMarkerType.Cost, pdMarkers12) }
            };
            
            _rpdMappings = new ReadOnlyDictionary<string, (RPDMarkerType, string[])>(mappings);
        }

        public AccountsMarkersRPDService(
            IGenericRepository<AccountMarkersRPDDTO> repository,
            IRPDDataRepository rpdRepository,
            IDateProvider dateProvider)
        {
            _dateProvider = dateProvider;
            _repository = repository;
            _rpdRepository = rpdRepository;
        }

        public IEnumerable<AccountMarkersRPDDTO> GetRPDData()
        {
            var yearId = _dateProvider.GetCurrentYearId();
            return _repository.Read(dto => dto.YearId == yearId);
        }

        public void SaveRPDData(IEnumerable<AccountMarkersRPDDTO> dtos)
        {
            // Required joins an ambient transaction or starts a new one. If an exception occurs
            // before Complete, disposing the scope rolls back both updates and inserts.
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            {
                var yearId = _dateProvider.GetCurrentYearId();
                var insertsList = new List<AccountMarkersRPDDTO>();
                var updatesList = new List<AccountMarkersRPDDTO>();

                // Existing rows are read once and then matched to the incoming rows by Symbol.
                var dto2All = _repository.Read(dto => dto.YearId == yearId);
                foreach (var dto in dtos)
                {
                    // A row whose Symbol is not yet stored becomes an insert with the current
                    // year. Otherwise it takes the Id and YearId of the first stored row with that
                    // Symbol, so two incoming rows with one Symbol both update the same record.
                    if (dto2All == null || dto2All.Count == 0 || !dto2All.Any(x => x.Symbol == dto.Symbol))
                    {
                        dto.YearId = yearId;
                        insertsList.Add(dto);
                    }
                    else
                    {
                        dto.Id = dto2All.First(x => x.Symbol == dto.Symbol).Id; 
                        dto.YearId = dto2All.First(x => x.Symbol == dto.Symbol).YearId;
                        updatesList.Add(dto);
                    }
                }

                // Updates are sent before inserts, and each list is sent in one call only when it
                // is not empty.
                if (updatesList.Count > 0)
                {
                    _repository.Update(updatesList);
                }
                
                if (insertsList.Count > 0)
                {
                    _repository.Create(insertsList);
                }

                scope.Complete();
            }
        }

        public void DeleteRPDData(IEnumerable<AccountMarkersRPDDTO> dtos)
        {
            if (dtos == null)
                throw new ArgumentNullException(nameof(dtos));
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            {
                foreach (var dto in dtos)
                {
                    // Rows are deleted by Id alone. The other fields of each row are not used.
                    _repository.DeleteByPK(dto.Id);
                }
                scope.Complete();
            }
        }

        public void CalculateRPDAmounts(IList<AccountMarkersRPDDTO> dtos)
        {
            if (dtos == null)
                throw new ArgumentNullException(nameof(dtos));

            // A main row has exactly one underscore in its Symbol, as in "K_1". A symbol such as
            // "K_1_1" is a sub-row.
            var mainRows = dtos.Where(x => IsMainRow(x.Symbol)).ToList();

            foreach (var mainRow in mainRows)
            {
                // Sub-rows are the non-main rows whose Symbol starts with the main row's Symbol.
                var subRows = dtos.Where(x => x.Symbol.StartsWith(mainRow.Symbol) && !IsMainRow(x.Symbol)).ToList();
                
                decimal finalAmountTotal = 0.00m;
                decimal calculatedAmountTotal = 0.00m;
                foreach (var subRow in subRows)
                {
                    // For example, a sub-row with calculated 100 and correction -20 gets final 80.
                    // The main row receives the sums of these values and keeps its own
                    // CorrectionAmount. A main row without sub-rows ends up with 0 in both
                    // amounts.
                    subRow.FinalAmount = subRow.CalculatedAmount + subRow.CorrectionAmount;
                    finalAmountTotal += subRow.FinalAmount;
                    calculatedAmountTotal += subRow.CalculatedAmount;
                }

                mainRow.FinalAmount = finalAmountTotal;
                mainRow.CalculatedAmount = calculatedAmountTotal;
            }
        }

        private static bool IsMainRow(string symbol)
        {
            return !string.IsNullOrEmpty(symbol) && symbol.Count(c => c == '_') == 1;
        }

        public IEnumerable<RPDCalculatedAmountDTO> GetRPDCalculatedAmounts(int yearId, bool includeBufferData)
        {
            // Balances are loaded once and filtered again for each mapping.
            var balances = _rpdRepository.GetBalancesForPDMarkers(yearId, includeBufferData).ToList();
            var result = new List<RPDCalculatedAmountDTO>();

            // Yields one result for each mapped symbol, even when no balance matches, in which
            // case the amount is 0.
            foreach (var mapping in _rpdMappings)
            {
                var calculatedAmount = CalculateAmountForMarkers(balances, mapping.Value.type, mapping.Value.markers);

                result.Add(new RPDCalculatedAmountDTO
                {
                    Symbol = mapping.Key,
                    CalculatedAmount = calculatedAmount,
                });
            }
            
            return result;
        }

        private static decimal CalculateAmountForMarkers(List<MarkerBalanceDTO> balances,
            RPDMarkerType markerType,
            params string[] markerSymbols)
        {
            if (balances == null || !balances.Any() || markerSymbols == null || !markerSymbols.Any())
                return 0m;

            // Null balances are skipped, and ZnacznikPd must equal one of the marker strings
            // exactly.
            var filteredBalances = balances.Where(b => b != null && markerSymbols.Contains(b.ZnacznikPd)).ToList();
            if (!filteredBalances.Any())
                return 0m;

            decimal totalWn = filteredBalances.Sum(b => b.Wn);
            decimal totalMa = filteredBalances.Sum(b => b.Ma);

            // For Wn 500 and Ma 120, a Cost symbol gives 380 and a Revenue symbol gives -380.
            return markerType == RPDMarkerType.Cost ? totalWn - totalMa : totalMa - totalWn;
        }

        private enum RPDMarkerType
        {
            Cost, Revenue
        }
    }
}
