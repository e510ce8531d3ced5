/*
 * Checks a declaration's four summary amounts against totals recomputed from EDP entries, and
 * reports any mismatches as a bit mask. The single method loads the declaration and its fields and
 * picks four field numbers by the declaration's template. It then reads four EDP categories over
 * the borders of the financial year that contains the declaration's period, derives four expected
 * amounts, and sets one CITWZSections flag for each pair that differs after rounding to two
 * decimals.
 */
using FluentValidation;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.JPK.ApplicationLayer.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class CIT8ValidatorService : ICIT8ValidatorService
    {

        private readonly IDeclarationRepository declarationRepository;
        private readonly IDeclarationDataRepository declarationDataRepository;
        private readonly IEDPEntriesRepository eDPEntriesRepository;
        private readonly IPeriodRepository periodRepository;

        public CIT8ValidatorService(IDeclarationRepository declarationRepository, IDeclarationDataRepository declarationDataRepository, IEDPEntriesRepository eDPEntriesRepository, IPeriodRepository periodRepository)
        {
            this.declarationRepository = declarationRepository;
            this.declarationDataRepository = declarationDataRepository;
            this.eDPEntriesRepository = eDPEntriesRepository;
            this.periodRepository = periodRepository;
        }

        public int ValidateCITWZSums(int declarationID)
        {
            // Field numbers of the four summary fields, keyed by template. A template other than
            // "2" or "3" makes the indexer below throw KeyNotFoundException.
            var WZSummaryFields = new Dictionary<string, int[]>
            {
                { "2", new int[] { 1140, 1210, 1300, 1390 } },
                { "3", new int[] { 1140, 1210, 1280, 1350 } }
            };

            Sage.PL.JPK.ApplicationLayer.Domain.Declaration declaration = declarationRepository.GetDeclaration(declarationID);
            IEnumerable<DeclarationDataFieldDTO> declarationDataFields = declarationDataRepository.ReadDeclarationFields(declarationID);
            // A field absent from the declaration counts as zero.
            var fieldB1 = declarationDataFields.FirstOrDefault(x => (x.FieldNumber == WZSummaryFields[declaration.Template][0]))?.AmountValue ?? 0;
            var fieldB2 = declarationDataFields.FirstOrDefault(x => (x.FieldNumber == WZSummaryFields[declaration.Template][1]))?.AmountValue ?? 0;
            var fieldB3 = declarationDataFields.FirstOrDefault(x => (x.FieldNumber == WZSummaryFields[declaration.Template][2]))?.AmountValue ?? 0;
            var fieldB4 = declarationDataFields.FirstOrDefault(x => (x.FieldNumber == WZSummaryFields[declaration.Template][3]))?.AmountValue ?? 0;
            // The entries are read over the whole financial year that contains the declaration's
            // period, not over that period alone.
            FinancialYear accountingYear = periodRepository.ReadFinancialYearByDate(declaration.Period);
            (DateTime start, DateTime end) = periodRepository.ReadPeriodsBordersForYear(accountingYear.Id);
            var BSectionEDPList = eDPEntriesRepository.ReadEDPEntriesForCategoryInPeriod(EDPCategory.EDPCategory2_1_B, start, end);
            var CSectionEDPList = eDPEntriesRepository.ReadEDPEntriesForCategoryInPeriod(EDPCategory.EDPCategory2_1_C, start, end);
            var DSectionEDPList = eDPEntriesRepository.ReadEDPEntriesForCategoryInPeriod(EDPCategory.EDPCategory2_1_D, start, end);
            var ESectionEDPList = eDPEntriesRepository.ReadEDPEntriesForCategoryInPeriod(EDPCategory.EDPCategory2_1_E, start, end);
            // Only D-category entries marked SettledAfterAccYear == 1 are counted; fieldC2 applies
            // the same rule to E.
            double fieldC1 = DSectionEDPList.Where(y => y.SettledAfterAccYear == 1).Sum(x => x.Amount);
            double fieldC2 = ESectionEDPList.Where(y => y.SettledAfterAccYear == 1).Sum(x => x.Amount);
            // Sums the D entries whose document (DocumentID plus DocumentYearID) also appears
            // among B entries. Each D entry counts once, however many B entries match it.
            double fieldC3 = DSectionEDPList.Where(d => BSectionEDPList.Any(b => b.DocumentID == d.DocumentID
                                                    && b.DocumentYearID == d.DocumentYearID)).Sum(x => x.Amount);

            // The B total less the overlap with D. For example, if B totals 500 and the matched D
            // entries total 120, this is 380.
            double fieldC4 = BSectionEDPList.Sum(x => x.Amount) - fieldC3;
            // Works the same way for E against C, giving the C total less its overlap with E.
            double fieldD3 = ESectionEDPList.Where(e => CSectionEDPList.Any(c => c.DocumentID == e.DocumentID
                                                    && c.DocumentYearID == e.DocumentYearID)).Sum(x => x.Amount);
            double fieldD4 = CSectionEDPList.Sum(x => x.Amount) - fieldD3;

            // Starts with no flags. Each mismatch ORs in one section, so mismatches in the first
            // and third checks give Section1 | Section3.
            CITWZSections result = 0;
            // Rounding both sides to two decimals keeps floating-point noise from the double sums
            // from being reported as a mismatch.
            if (Math.Round(fieldB1, 2) != Math.Round(fieldC4, 2))
            {
                result |= CITWZSections.Section1;
            }
            if (Math.Round(fieldB2, 2) != Math.Round(fieldD4, 2))
            {
                result |= CITWZSections.Section2;
            }
            if (Math.Round(fieldB3, 2) != Math.Round(fieldC1, 2))
            {
                result |= CITWZSections.Section3;
            }
            if (Math.Round(fieldB4, 2) != Math.Round(fieldC2, 2))
            {
                result |= CITWZSections.Section4;
            }

            // Returns 0 when all four pairs match.
            return (int)result;
        }

    }
}
