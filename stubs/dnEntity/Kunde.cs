// Stand-in for the host program's dnEntity library.
namespace dnEntity.Models.Mention
{
    /// <summary>
    /// A customer row. One customer number can occur in several rows.
    /// </summary>
    public class Kunde
    {
        public int Id { get; set; }

        public int KundenNr { get; set; }

        public int MandantenNr { get; set; }
    }
}
