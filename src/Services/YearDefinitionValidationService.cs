/*
 * Checks that the financial year next to the current one exists and is still open. The date
 * provider supplies the current year id, the enum value shifts it to the neighbouring year, and
 * the period repository reads that year. A missing, confirmed or closed year fails with one Polish
 * error message of Error severity and an empty field name.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    using Sage.PL.Common.Metadata.API.DTO;
    using Sage.PL.FK.Api.BusinessLayer.Enums;
    using Sage.PL.FK.Api.Interfaces;
    using Sage.PL.FK.Api.Interfaces.Models;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using Sage.PL.FK.Api.Interfaces.Services;
    using System;
    using System.Collections.Generic;

    public class YearDefinitionValidationService : IYearDefinitionValidationService
    {
        private readonly IPeriodRepository periodRepository;
        private readonly IDateProvider dateProvider;

        public YearDefinitionValidationService(
            IPeriodRepository periodRepository,
            IDateProvider dateProvider)
        {
            this.periodRepository = periodRepository;
            this.dateProvider = dateProvider;
        }

        /// <summary>
        /// The enum value is added to the current year id, so PreviousYear and NextYear must stay -1 and +1
        /// style offsets. Any other value passes without a check and returns true. On failure,
        /// exactly one error message is returned.
        /// </summary>
        public bool YearDefinitionExistsValidation(YearIterator yearIterator, out List<DataFieldMessage> validationdMessages)
        {
            // The list is created before any check, so callers get an empty list rather than null
            // when validation passes or the iterator matches neither case.
            validationdMessages = new List<DataFieldMessage>();
            switch (yearIterator)
            {
                case YearIterator.PreviousYear:
                    {
                        // The same checks as the NextYear branch, but with messages that speak of the
                        // previous year.
                        var financialyear = periodRepository.ReadFinancialYear(dateProvider.GetCurrentYearId() + (int)yearIterator);
                        // With PreviousYear at -1, a current year id of 7 reads year 6 here; if no
                        // year 6 is found, the result is false.
                        if (financialyear is null)
                        {
                            validationdMessages.Add(new DataFieldMessage("Poprzedni rok nie istnieje.", String.Empty, MessageSeverity.Error));
                            return false;
                        }
                        else if (financialyear.Status == FinancialYearStatus.Confirmed)
                        {
                            validationdMessages.Add(new DataFieldMessage("Poprzedni rok został już zatwierdzony.", String.Empty, MessageSeverity.Error));
                            return false;
                        }
                        else if (financialyear.Status == FinancialYearStatus.Closed)
                        {
                            validationdMessages.Add(new DataFieldMessage("Poprzedni rok został już zamknięty.", String.Empty, MessageSeverity.Error));
                            return false;
                        }
                        break;
                    }
                case YearIterator.NextYear:
                    {
                        // With NextYear at +1, a current year id of 7 reads year 8; a null result
                        // fails with the message that the new year has not been created yet.
                        var financialyear = periodRepository.ReadFinancialYear(dateProvider.GetCurrentYearId() + (int)yearIterator);
                        if (financialyear is null)
                        {
                            validationdMessages.Add(new DataFieldMessage("Nowy rok nie został jeszcze utworzony.", String.Empty, MessageSeverity.Error));
                            return false;
                        }
                        else if (financialyear.Status == FinancialYearStatus.Confirmed)
                        {
                            validationdMessages.Add(new DataFieldMessage("Następny rok został już zatwierdzony.", String.Empty, MessageSeverity.Error));
                            return false;
                        }
                        else if (financialyear.Status == FinancialYearStatus.Closed)
                        {
                            validationdMessages.Add(new DataFieldMessage("Następny rok został już zamknięty.", String.Empty, MessageSeverity.Error));
                            return false;
                        }
                        break;
                    }
            }

            return true;
        }
    }
}
