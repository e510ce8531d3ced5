/*
 * Enums for a declaration's state, the state of its electronic copy, and the result and blocking
 * reason of a delete; each starts at 0.
 */
namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    public enum DeclarationStatus
    {
        Draft,
        Confirmed
    }

    /// <summary>
    /// The state of a declaration's electronic copy (e-declaration or JPK report).
    /// </summary>
    public enum DeclarationEStatus
    {
        None,
        Sent,
        /// <summary>
        /// The same waiting state also appears as a reason in DeclarationDeleteObstacle.
        /// </summary>
        WaitingForDownloadUPO,
        UPODownloaded
    }

    public enum DeclarationDeleteStatus
    {
        Unknown,
        CannotDelete,
        Error,
        Deleted
    }

    public enum DeclarationDeleteObstacle
    {
        None,
        TaxDeclarationUPO,
        ConsolidatedTaxDeclaration,
        SentTaxDeclaration,
        WaitingForDownloadUPO,
        NoStronglyAuthentication,
        NoJPKDelete
    }
}
