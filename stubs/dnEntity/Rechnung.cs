// Stand-in for the host program's dnEntity library.
using System;

namespace dnEntity.Models.Mention
{
    /// <summary>
    /// A bill row of a customer.
    /// </summary>
    public class Rechnung
    {
        public int Id { get; set; }

        public int KundenNr { get; set; }

        public int MandantenNr { get; set; }

        public int BearbeiterStorno { get; set; }

        public string BelegTyp { get; set; }

        public string GarantieKz { get; set; }

        public string Waehrung { get; set; }

        public decimal NettoPreis { get; set; }

        public decimal EkPreis { get; set; }

        public decimal EkPreis2 { get; set; }

        public decimal Kurs { get; set; }

        public decimal Einheit { get; set; }

        public DateTime? Datum { get; set; }
    }
}
