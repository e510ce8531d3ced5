using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IFilterParametersOrTaxRateAndThresholdDataRepository
    {
        /// <summary>
        /// How the documents of the type are numbered in the year; null when no numbering is set.
        /// </summary>
        NumberingTemplateType? ReadNumberingTemplateType(short yearId, string shortcut);
    }
}
