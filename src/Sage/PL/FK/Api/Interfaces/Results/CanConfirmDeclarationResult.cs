namespace Sage.PL.FK.Api.Interfaces.Results
{
    /// <summary>
    /// Whether a declaration may be confirmed, with a blocking message or a question for the user.
    /// </summary>
    public class CanConfirmDeclarationResult
    {
        public CanConfirmDeclarationResult(bool canConfirm)
        {
            CanConfirm = canConfirm;
        }

        public bool CanConfirm { get; }
        public bool SetAsCorrection { get; set; }
        public string Message { get; set; }
        public string Question { get; set; }
    }
}
