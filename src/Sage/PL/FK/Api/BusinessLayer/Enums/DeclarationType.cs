/*
 * Lists the declaration types with fixed numbers from 0 to 17, each carrying a
 * DescriptionAttribute text. Some members share the same text, so that text alone doesn't identify
 * a single member.
 */
using System.ComponentModel;

namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// The declaration types; the description is the prefix of the type's plugin key.
    /// </summary>
    public enum DeclarationType
    {
        [Description("Nieznany")]
        UnknownType = 0,
        [Description("PIT")]
        PIT = 1,
        [Description("PIT-4R")]
        PIT4R = 2,
        [Description("PIT-8AR")]
        PIT8AR = 3,
        [Description("PIT-5KR")]
        PIT_5KR = 4,
        [Description("PIT-5KRF")]
        PIT_5KRF = 5,
        [Description("CIT")]
        CIT = 6,
        [Description("VAT")]
        VAT = 7,
        [Description("ZEUS")]
        ZEUS = 8,
        [Description("JPK_VAT")]
        JPK_VAT = 9,
        /// <summary>
        /// The description, not the member name, gives the prefix: VAT_INVOICES carries JPK_FA and
        /// VAT_FA carries JPK_ST.
        /// </summary>
        [Description("JPK_FA")]
        VAT_INVOICES = 10,
        [Description("JPK_ST")]
        VAT_FA = 11,
        [Description("CIT-8E")]
        CIT8E = 12,
        [Description("CIT/EZ")]
        CIT_EZ = 13,
        [Description("ORD-ZU")]
        ORD_ZU = 14,
        /// <summary>
        /// CIT_EZ_3_4 and ORD_ZU_3_4 share their descriptions with CIT_EZ (13) and ORD_ZU (14), so
        /// each of these descriptions maps to two members.
        /// </summary>
        [Description("CIT/EZ")]
        CIT_EZ_3_4 = 15,
        [Description("ORD-ZU")]
        ORD_ZU_3_4 = 16,
        [Description("VIU-DO")]
        VIU_DO = 17
    }
}
