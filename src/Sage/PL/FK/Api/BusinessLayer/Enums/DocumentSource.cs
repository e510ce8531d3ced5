namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Where a document is kept: the books, the buffer or the patterns.
    /// </summary>
    public enum DocumentSource : byte
    {
        Book,
        Buffer,
        SchemaBook
    }
}
