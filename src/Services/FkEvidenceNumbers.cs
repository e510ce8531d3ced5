using System;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Evidence numbers of documents: shortcut, number, month and year of the period, e.g. "FZ 12/03/2024".
    /// </summary>
    public class FkEvidenceNumbers : IFkEvidenceNumbers
    {
        public string GetNumerEwidencyjny(string skrot, int numer, DateTime dataOkresu)
        {
            return $"{skrot} {numer}/{dataOkresu:MM}/{dataOkresu:yyyy}";
        }
    }
}
