// Stand-in for the platform's kind of interest table: statutory interest or interest in commercial transactions.
namespace Sage.PL.Common.Business.Interfaces.Metadata.DTO
{
    public enum ChargingInterestSubject
    {
        Ustawowe = 1,
        TransakcjeHandlowe = 2
    }
}
