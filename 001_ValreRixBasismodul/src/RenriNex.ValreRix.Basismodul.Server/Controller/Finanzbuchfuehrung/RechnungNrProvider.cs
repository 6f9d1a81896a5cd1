/*
 * Captures the current time once and, inside the given transaction, finds the highest integer
 * invoice number among invoices whose number text starts with the current year's prefix. The date,
 * prefix and last number are exposed read-only so a caller can build the next number from one
 * snapshot; nothing here increments or reserves a number.
 */
using System;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// RechnungNrProvider
    /// </summary>
    public class RechnungNrProvider
    {
        #region Felder

        private readonly DateTime rechnungsdatum;
        private readonly string rechnungNrPräfix;
        private readonly int? letzteRechnungNrInt;

        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public RechnungNrProvider(ItemContextTransaction<BasisItemContext> tx)
        {
            rechnungsdatum = DateTime.Now;
            // The year minus 2000 plus a hyphen; years below 2010 give one digit with no leading
            // zero.
            rechnungNrPräfix = $"{rechnungsdatum.Year - 2000}-";

            Rechnung letzteRechnung = tx.Query<Rechnung>()
                .Where(r => r.RechnungNr.StartsWith(rechnungNrPräfix))
                .OrderByDescending(r => r.RechnungNrInt)
                .FirstOrDefault();

            // Null when no invoice carries the prefix, or when the chosen one has no integer
            // number.
            if(letzteRechnung != null && letzteRechnung.RechnungNrInt != null)
            {
                letzteRechnungNrInt = letzteRechnung.RechnungNrInt.Value;
            }
            else
            {
                letzteRechnungNrInt = null;
            }
        }

        /// <summary>
        /// Rechnungsdatum
        /// </summary>
        public DateTime Rechnungsdatum => rechnungsdatum;

        /// <summary>
        /// RechnungNrPräfix
        /// </summary>
        public string RechnungNrPräfix => rechnungNrPräfix;

        /// <summary>
        /// LetzteRechnungNrInt
        /// </summary>
        public int? LetzteRechnungNrInt => letzteRechnungNrInt;
    }
}
