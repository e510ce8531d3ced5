namespace Sage.PL.FK.Api.Interfaces.Args
{
    /// <summary>
    /// An account selected for a marker operation.
    /// </summary>
    public class AccountMarkersOperationArgs
    {
        public int AccountId { get; set; }
        public string Account { get; set; }
        public int YearId { get; set; }
        public int Level { get; set; }
        public int IsDictionary { get; set; }
        public string Position1Description { get; set; }
        public string JpkMarkerKR1 { get; set; }
        public string JpkMarkerKR2 { get; set; }
    }

    /// <summary>
    /// An account checked before markers are assigned to it.
    /// </summary>
    public class AccountMarkersAvailabilityArgs
    {
        public bool IsDictionaryElement { get; set; }
        public bool HasDictionaryAncestor { get; set; }
        public string AccountType { get; set; }
        public string Position1Description { get; set; }
        public string Position2Description { get; set; }
        public bool? NonTaxAccount { get; set; }
    }
}
