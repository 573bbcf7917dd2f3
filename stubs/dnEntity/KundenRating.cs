// Stand-in for the host program's dnEntity library.
using dnEntity.Enums.Mention;

namespace dnEntity.Models.Mention
{
    /// <summary>
    /// A rating band of a client: the rating given to customers whose total over the period lies
    /// between StartWert and EndWert.
    /// </summary>
    public class KundenRating
    {
        public int Id { get; set; }

        public int MandantenNr { get; set; }

        public int ZeitraumTage { get; set; }

        public decimal StartWert { get; set; }

        public decimal EndWert { get; set; }

        public RatingTyp TypeAppelation { get; set; }

        public string RatingName { get; set; }
    }
}
