/*
 * Declares the PlausiFehlerTyp enum with three values, Fehler, Warnung and Header, numbered 0 to
 * 2.
 */
using System.Linq.Expressions;
using RenriNex.Entities;
using RenriNex.Entities.Filtering;
using RenriNex.Entities.Fetching;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public enum PlausiFehlerTyp { Fehler, Warnung, Header }
}
