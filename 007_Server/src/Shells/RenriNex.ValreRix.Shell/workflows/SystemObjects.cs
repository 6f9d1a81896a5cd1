/*
 * Holds the moment of its own construction and returns it through DateTimeNow.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using System;

namespace RenriNex.ValreRix.Basismodul
{
    public class SystemObjects
    {
        private readonly DateTime dateTimeNow = DateTime.Now;

        /// <summary>
        /// The setter discards any assigned value, so DateTimeNow always returns the construction
        /// time.
        /// </summary>
        public DateTime DateTimeNow { get { return dateTimeNow; } set { } }
    }

}
