// The arrangements (the accounts plan is in the KSeFAms part), the JPK KR/PD markers and the RPD rows.
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<AccountingArrangementDTO> AccountingArrangements { get; } = new List<AccountingArrangementDTO>();

        /// <summary>
        /// The position each account is tied to in an arrangement of its year.
        /// </summary>
        public List<ArrangementPosition> ArrangementPositions { get; } = new List<ArrangementPosition>();

        public List<AccountMarkersDTO> AccountMarkers { get; } = new List<AccountMarkersDTO>();

        public List<AccountMarkersExtDTO> AccountMarkersExt { get; } = new List<AccountMarkersExtDTO>();

        public List<AccountMarkersRPDDTO> AccountMarkersRPD { get; } = new List<AccountMarkersRPDDTO>();

        public class ArrangementPosition
        {
            public int YearId { get; set; }
            public int ArrangementId { get; set; }
            public int AccountId { get; set; }
            public string Description { get; set; }
        }
    }
}
