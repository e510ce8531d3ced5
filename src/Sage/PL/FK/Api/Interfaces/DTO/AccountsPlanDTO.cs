namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// An account of the accounts plan of one year: its number (syntet and the analytic values
    /// wart1..5), the dictionary of each analytic level (typ &gt; 0; wart 0 on such a level is the
    /// dictionary row itself, typ -1 a directory element), the account type ("bilansowe" or
    /// "wynikowe") and the remarks flags (bit 2: starred account).
    /// </summary>
    public class AccountsPlanDTO
    {
        public int id { get; set; }
        public int rok { get; set; }
        public string konto { get; set; }
        public string nazwa { get; set; }
        public string rodzaj { get; set; }
        public int flagi { get; set; }
        public int syntet { get; set; }
        public int wart1 { get; set; }
        public int wart2 { get; set; }
        public int wart3 { get; set; }
        public int wart4 { get; set; }
        public int wart5 { get; set; }
        public int typ1 { get; set; }
        public int typ2 { get; set; }
        public int typ3 { get; set; }
        public int typ4 { get; set; }
        public int typ5 { get; set; }
    }
}
