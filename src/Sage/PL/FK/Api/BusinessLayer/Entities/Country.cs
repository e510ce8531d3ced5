namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// A country of the contractors' dictionary; Shortcut is its ISO code.
    /// </summary>
    public class Country
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Shortcut { get; set; }
    }
}
