/*
 * Reads the VAT settlement settings of one year that belong to the given RegisterSettingKind.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IVatSettlementSettingRepository
    {
        IEnumerable<VatSettlementSettingDTO> ReadVatSettlementSettingForRegisterSettingKind(short yearId, RegisterSettingKind kind);
    }
}
