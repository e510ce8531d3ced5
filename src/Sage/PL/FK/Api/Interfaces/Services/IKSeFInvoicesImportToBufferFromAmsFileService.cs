namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface IKSeFInvoicesImportToBufferFromAmsFileService
    {
        /// <summary>
        /// Loads the documents of an AMS file into the buffer of the current year; false when the
        /// file is not loaded.
        /// </summary>
        bool ImportInvoicesFromAmsFile(string amsFilePath);
    }
}
