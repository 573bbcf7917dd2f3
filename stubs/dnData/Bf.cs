// Stand-in for the host program's dnData library.
using System;

namespace dnData
{
    public static class Bf
    {
        /// <summary>
        /// Converts an amount with the bill's own rate: betrag * kurs / einheit, where an einheit
        /// of 0 counts as 1. The currencies and the date serve the host's rate table, which this
        /// stand-in does not have.
        /// </summary>
        public static decimal BetragMitKursUmrechnen(decimal betrag, string vonWaehrung, string nachWaehrung, DateTime datum, decimal kurs, decimal einheit)
        {
            return betrag * kurs / (einheit == 0 ? 1 : einheit);
        }
    }
}
