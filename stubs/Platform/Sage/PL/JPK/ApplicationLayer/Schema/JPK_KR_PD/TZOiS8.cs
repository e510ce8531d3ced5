// Stand-in for the JPK_KR_PD schema class TZOiS8.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    /// <summary>
    /// The trial-balance row of units reporting under MSSF (IFRS).
    /// </summary>
    public class TZOiS8 : TZOiSBase
    {
    }
}
