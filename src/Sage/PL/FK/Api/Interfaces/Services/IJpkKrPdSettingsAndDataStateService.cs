/*
 * Declares two service contracts. The first reads, copies and updates the JPK_KR_PD settings of a
 * year given by its id, and answers yes/no questions about the data the export needs. The second
 * lists the accounting arrangements offered for financial statements.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// The JPK_KR_PD settings of a year and the state of the data the export needs.
    /// </summary>
    public interface IJpkKrPdSettingsAndDataStateService
    {
        bool IsBalanceArrangementSet(int yearId);

        bool IsProfitAndLossArrangementSet(int yearId);

        JPK_KR_PD_Settings GetJPKSettingsDTO(int yearId);

        /// <summary>
        /// The year to copy from comes first and the year to copy to second.
        /// </summary>
        void CopyJPKSettings(int sourceYearId, int destYearId);

        void CheckAndUpdateJPKSettings(int yearId, int deletedArrangementId);

        /// <summary>
        /// isUserChange defaults to true, so a caller that omits it passes true.
        /// </summary>
        void UpdateJPKSettings(int yearId, JPK_KR_PD_Settings settings, bool isUserChange = true);

        bool AreAnyAccountsMarkersAssignedToAccounts();

        bool IsFlatRateTaxPayerOrNonZeroRPD();

        bool IsUnitTypeSelected();

        string GetUnitTypeNameForJpkKrPdSettings(int yearId);
    }

    public interface IFinancialStatementsParametersService
    {
        List<AccountingArrangementDTO> GetArrangementsForFinancialStatements();
    }
}
